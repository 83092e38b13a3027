/*
 * Holds one skill from master data, found by SkillId from MasterCardModel, with description and
 * timing strings and a lock flag.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class MasterSkillModel
{
    [DataMember(Name = "skill_id")]
    public int SkillId;
    [DataMember(Name = "description")]
    public string Description;
    [DataMember(Name = "name_timing")]
    public string TimingName;
    [DataMember(Name = "description_timing")]
    public string TimingDescription;
    [DataMember(Name = "timing")]
    public string Timing;
    [DataMember(Name = "islock")]
    public int IsLock;

#pragma warning disable IDE1006
    /// <summary>
    /// Any nonzero IsLock counts as true, so 1 and 5 both give CanUserLock true and only 0 gives
    /// false.
    /// </summary>
    public bool CanUserLock { get { return 0 != IsLock; } }
#pragma warning restore IDE1006
}
