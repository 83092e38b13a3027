/*
 * Holds one scheduled multi battle event with its type, its banner image path, and its start and
 * end dates, which stay as unparsed strings.
 */
using MessagePack;
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleScheduleModel
{
    [DataMember(Name = "event_id")]
    public int EventId;
    [DataMember(Name = "event_type")]
    public int EventType;
    [DataMember(Name = "banner_path")]
    public string ImagePath;
    [DataMember(Name = "start_date")]
    public string StartDate;
    [DataMember(Name = "end_date")]
    public string EndDate;
}
