/*
 * Records a player's rank match standing at one moment: points, wins, current and best winning
 * streak, title, rank, ranking and banner. The result model holds one of these from before a match
 * and one from after.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class MultiBattleRankMatchStatusModel
{
    [DataMember(Name = "point")]
    public int Point;
    [DataMember(Name = "win")]
    public int Win;
    [DataMember(Name = "winning_streak")]
    public int WinningStreak;
    [DataMember(Name = "max_winning_streak")]
    public int MaxWinningStreak;
    [DataMember(Name = "title")]
    public string Title;
    [DataMember(Name = "rank")]
    public string Rank;
    [DataMember(Name = "ranking")]
    public int Ranking;
    [DataMember(Name = "banner")]
    public string Banner;
}
