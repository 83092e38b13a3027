/*
 * Describes one partner quest from master data: its name and description, the enemy and user names
 * with their image paths, and the adventure strings read at start and end. It also holds the
 * experience, sort number and type. ReleaseCondition arrives as a string, not a number.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class MasterPartnerQuestModel
{
    [DataMember(Name = "partner_id")]
    public int PartnerId;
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
    /// Marked IgnoreDataMember, so it is not taken from the payload and stays null until code
    /// assigns it.
    /// </summary>
    [IgnoreDataMember]
    public string ItemImgPath;
}
