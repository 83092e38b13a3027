/*
 * Describes one master card, mapped to keys that are the numeric strings 1 through 18 rather than
 * field names. Its helpers turn Element and Race into display strings from Const tables. They also
 * look up the card's two skills in the MasterSkills array of the MasterDataRepository singleton,
 * so that repository's master data must be loaded before they are called.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterCardModel
{
    [DataMember(Name = "1")]
    public int CardId;
    [DataMember(Name = "2")]
    public int BaseCardId;
    [DataMember(Name = "3")]
    public string ImgPath;
    [DataMember(Name = "4")]
    public string Name;
    [DataMember(Name = "5")]
    public string Ruby;
    [DataMember(Name = "6")]
    public int Level;
    [DataMember(Name = "7")]
    public string Voice;
    [DataMember(Name = "8")]
    public int Race;
    [DataMember(Name = "9")]
    public int Element;
    [DataMember(Name = "10")]
    public int EffectId;
    [DataMember(Name = "11")]
    public int Rarity;
    [DataMember(Name = "12")]
    public int Cost;
    [DataMember(Name = "13")]
    public int Power;
    [DataMember(Name = "14")]
    public int SalePrice;
    [DataMember(Name = "15")]
    public int CommonCardId;
    [DataMember(Name = "16")]
    public int LibraryFlg;
    [DataMember(Name = "17")]
    public int FieldSkillId;
    [DataMember(Name = "18")]
    public int TriggerSkillId;

#pragma warning disable IDE1006
    public string GetElementString()
    {
        // An Element at or past the end of ELEMENT_STRINGS falls back to entry 0. With a table of
        // 5 strings, Element 7 gives ELEMENT_STRINGS[0]; GetRaceString applies the same rule to
        // Race.
        return (Const.ELEMENT_STRINGS.Length > Element) ? Const.ELEMENT_STRINGS[Element] : Const.ELEMENT_STRINGS[0];
    }

    public string GetRaceString()
    {
        return (Const.RACE_STRINGS.Length > Race) ? Const.RACE_STRINGS[Race] : Const.RACE_STRINGS[0];
    }

    public MasterSkillModel GetMasterAttackSkill()
    {
        // Array.Find returns the first skill whose SkillId equals FieldSkillId, or null when none
        // matches; GetMasterTriggerSkill does the same with TriggerSkillId.
        return Array.Find(SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterSkills, x => x.SkillId == FieldSkillId);
    }

    public MasterSkillModel GetMasterTriggerSkill()
    {
        return Array.Find(SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterSkills, x => x.SkillId == TriggerSkillId);
    }
#pragma warning restore IDE1006
}
