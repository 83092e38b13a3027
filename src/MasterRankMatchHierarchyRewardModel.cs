/*
 * Holds one rank match reward row for an event. It pairs the hierarchy band from HierarchyMin to
 * HierarchyMax with an item type, item id, count and display text.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterRankMatchHierarchyRewardModel
{
    [DataMember(Name = "event_id")]
    public int EventId;
    [DataMember(Name = "hierarchy_max")]
    public int HierarchyMax;
    [DataMember(Name = "hierarchy_min")]
    public int HierarchyMin;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "num")]
    public int Num;
    [DataMember(Name = "text")]
    public string Text;
}
