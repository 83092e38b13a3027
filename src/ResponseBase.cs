/*
 * Shared JSON shapes: a rank-match ranking reward row, a tutorial text row, and the abstract base
 * that every Response class here derives from.
 */
using System;
using System.Runtime.Serialization;
using Utf8Json;

[Serializable]
public class MasterRankMatchRankingRewardModel
{
    [DataMember(Name = "event_id")]
    public int EventId;

    /// <summary>
    /// RankingMax and RankingMin are decoded separately, so their order comes from the data, not
    /// from this class.
    /// </summary>
    [DataMember(Name = "ranking_max")]
    public int RankingMax;

    [DataMember(Name = "ranking_min")]
    public int RankingMin;

    [DataMember(Name = "item_type")]
    public int ItemType;

    [DataMember(Name = "item_id")]
    public int ItemId;

    [DataMember(Name = "num")]
    public int Num;

    [DataMember(Name = "text")]
    public string Text;
}

/// <summary>
/// A tutorial text row whose window type is kept as a raw string.
/// </summary>
[Serializable]
public class MasterTutorialTextModel
{
    [DataMember(Name = "id")]
    public int Id;

    [DataMember(Name = "tutorial_key")]
    public string TutorialKey;

    [DataMember(Name = "image_path")]
    public string ImagePath;

    [DataMember(Name = "title")]
    public string Title;

    [DataMember(Name = "description_main")]
    public string DescriptionMain;

    [DataMember(Name = "description_sub")]
    public string DescriptionSub;

    [DataMember(Name = "window_type")]
    public string WindowType;
}

/// <summary>
/// Because this base is abstract it is never decoded directly, so a reply with no payload uses
/// DefaultResponse. Every derived reply inherits errors, notifications and a message next to its
/// own keys.
/// </summary>
[Serializable]
public abstract class ResponseBase
{
    [DataMember(Name = "errors")]
    public ErrorModel Errors;

    [DataMember(Name = "notifications")]
    public NotificationModel Notifications;

    [DataMember(Name = "message")]
    public string Message;
}
