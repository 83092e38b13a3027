/*
 * Holds one user level row with the total experience reached at that level and its level-up reward
 * item, and works out the level's starting experience from the previous row.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

[Serializable]
public class MasterUserLevelModel
{
    [DataMember(Name = "level")]
    public int Level;
    [DataMember(Name = "total_exp")]
    public int TotalExp;
    [DataMember(Name = "item_type")]
    public int ItemType;
    [DataMember(Name = "item_id")]
    public int ItemId;
    [DataMember(Name = "num")]
    public int Num;
    [DataMember(Name = "item_img_path")]
    public string ItemImgPath;
    [DataMember(Name = "item_name")]
    public string ItemName;

    public int GetMinExp()
    {
        var dataRepository = SingletonMonoBehaviour<MasterDataRepository>.Instance;
        // Takes the first row whose Level is one lower. For level 5 it returns level 4's TotalExp,
        // say 300; level 1, or any level with no row before it, gives 0.
        var prev = dataRepository.master.MasterUserLevels.FirstOrDefault(x => x.Level == this.Level - 1);
        return (prev == null) ? 0 : prev.TotalExp;
    }
}
