/*
 * Holds one rank match point reward row for an event: a Point value paired with an item type, item
 * id, count and text.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterRankMatchPointRewardModel
{
    [DataMember(Name = "event_id")]
    public int EventId;
    [DataMember(Name = "point")]
    public int Point;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "num")]
    public int Num;
    [DataMember(Name = "text")]
    public string Text;
}
