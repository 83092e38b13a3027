/*
 * Holds multi battle totals read as ints: wins, current winning streak, best winning streak and
 * losses.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiStatusModel
{
    [DataMember(Name = "win")]
    public int Win;
    [DataMember(Name = "winning_streak")]
    public int WinningStreak;
    [DataMember(Name = "max_winning_streak")]
    public int MaxWinningStreak;
    [DataMember(Name = "lose")]
    public int Lose;
}
