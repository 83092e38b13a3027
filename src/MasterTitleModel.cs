/*
 * Holds one title record from master data, with its text, a reward group id and a flag read from
 * before_after_flg.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MasterTitleModel
{
    [DataMember(Name = "id")]
    public int Id;
    [DataMember(Name = "reward_group_id")]
    public int RewardGroupId;
    [DataMember(Name = "before_after_flg")]
    public int BeforeAfterFlg;
    [DataMember(Name = "title")]
    public string Title;
}
