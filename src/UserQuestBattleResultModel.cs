/*
 * Adds the clear reward items to the shared battle result fields.
 */
using MessagePack;
using System.Runtime.Serialization;

[System.Serializable]
public class UserQuestBattleResultModel : UserBattleResultModel
{
    [DataMember(Name = "clear_reward")]
    public UserRewardItem[] ClearReward;
}
