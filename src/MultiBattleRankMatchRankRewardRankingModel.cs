/*
 * Holds one ranking reward row for an event, pairing the ranking range from RankingMin to
 * RankingMax with an item type, id, name and count.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleRankMatchRankRewardRankingModel
{
    [DataMember(Name = "event_id")]
    public int EventId;
    [DataMember(Name = "ranking_max")]
    public int RankingMax;
    [DataMember(Name = "ranking_min")]
    public int RankingMin;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "item_name")]
    public string ItemName;
    [DataMember(Name = "num")]
    public int Num;
}
