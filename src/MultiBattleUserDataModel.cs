/*
 * Holds the user's multi battle win count and best winning streak, as read into
 * MultiBattleHomeModel.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleUserDataModel
{
    [DataMember(Name = "win")]
    public int Win;
    [DataMember(Name = "max_winning_streak")]
    public int MaxWinningStreak;
}
