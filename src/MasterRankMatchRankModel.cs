/*
 * Holds one rank definition for a rank match event: its id, hierarchy number, title and rank
 * strings, and a point value.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterRankMatchRankModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "event_id")]
    public int EventId;
    [DataMember(Name = "hierarchy")]
    public int Hierarchy;
    [DataMember(Name = "title")]
    public string Title;
    [DataMember(Name = "rank")]
    public string Rank;
    [DataMember(Name = "point")]
    public int Point;
}
