/*
 * Describes one solo quest from master data, tied to a chapter through ChapterId. It has the same
 * fields as MasterPartnerQuestModel, with ChapterId where that class has PartnerId. Names, image
 * paths, adventure strings, experience, sort number and type are read by snake_case keys, and
 * ReleaseCondition stays a string.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterQuestModel
{
    [DataMember(Name = "chapter_id")]
    public int ChapterId;
    [DataMember(Name = "description")]
    public string Description;
    [DataMember(Name = "end_adv")]
    public string EndAdv;
    [DataMember(Name = "enemy_img_path")]
    public string EnemyImgPath;
    [DataMember(Name = "enemy_name_img_path")]
    public string EnemyNameImgPath;
    [DataMember(Name = "enemy_name")]
    public string EnemyName;
    [DataMember(Name = "exp")]
    public int Exp;
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "img_path")]
    public string ImgPath;
    [DataMember(Name = "name")]
    public string Name;
    [DataMember(Name = "release_condition")]
    public string ReleaseCondition;
    [DataMember(Name = "sort_number")]
    public int SortNumber;
    [DataMember(Name = "start_adv")]
    public string StartAdv;
    [DataMember(Name = "user_img_path")]
    public string UserImgPath;
    [DataMember(Name = "user_name_img_path")]
    public string UserNameImgPath;
    [DataMember(Name = "user_name")]
    public string UserName;
    [DataMember(Name = "type")]
    public int Type;

    /// <summary>
    /// Excluded by IgnoreDataMember, so it is not read from the payload and stays null until code
    /// sets it.
    /// </summary>
    [IgnoreDataMember]
    public string ItemImgPath;
}
