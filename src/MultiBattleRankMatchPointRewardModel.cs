/*
 * Holds one point reward entry for a multi battle rank match: the point value, the reward item
 * details, and a flag read from is_get as a bool.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleRankMatchPointRewardModel
{
    [DataMember(Name = "point")]
    public int Point;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "item_name")]
    public string ItemName;
    [DataMember(Name = "num")]
    public int Num;
    [DataMember(Name = "is_get")]
    public bool IsGet;
}
