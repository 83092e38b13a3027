/*
 * Pairs a story battle id, read as an int, with its quest battle result.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class UserStoryBattleResultModel
{
    [DataMember(Name = "battle_id")]
    public int BattleId;
    [DataMember(Name = "result")]
    public UserQuestBattleResultModel Result;
}
