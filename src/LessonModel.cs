/*
 * Holds one lesson record bound to snake_case keys, including its reward item fields and a Status
 * value that IsClesr checks.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class LessonModel
{
    [DataMember(Name = "lesson_id")]
    public int LessonId;
    [DataMember(Name = "title")]
    public string Title;
    [DataMember(Name = "thumbnail_img_path")]
    public string ThumbnailImgPath;
    [DataMember(Name = "description")]
    public string Description;
    [DataMember(Name = "release_condition_id")]
    public int ReleaseConditionId;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "num")]
    public int Num;
    [DataMember(Name = "status")]
    public int Status;

    /// <summary>
    /// Returns true only when Status is exactly 2; any other value, including the default 0, gives
    /// false.
    /// </summary>
    public bool IsClesr()
    {
        return Status == 2;
    }
}
