/*
 * Holds the level and experience from before and after a battle plus the level-up rewards; the
 * quest and rank match result models extend it.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class UserBattleResultModel
{
    [DataMember(Name = "before_level")]
    public int BeforeLevel;
    [DataMember(Name = "before_exp")]
    public int BeforeExp;
    [DataMember(Name = "after_level")]
    public int AfterLevel;
    [DataMember(Name = "after_exp")]
    public int AfterExp;
    [DataMember(Name = "level_up_reward")]
    public UserRewardItem[] LevelUpReward;
}
