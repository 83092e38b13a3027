/*
 * Holds one title reward row, pairing the hierarchy band from HierarchyMin to HierarchyMax with an
 * item type, id, name and count. Unlike the master version, it carries no event id or text.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleRankMatchRankRewardTitleModel
{
    [DataMember(Name = "hierarchy_max")]
    public int HierarchyMax;
    [DataMember(Name = "hierarchy_min")]
    public int HierarchyMin;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "item_name")]
    public string ItemName;
    [DataMember(Name = "num")]
    public int Num;
}
