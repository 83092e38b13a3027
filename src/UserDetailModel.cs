/*
 * Per-player statistics received from the API: login day totals and streak, overall battle and
 * victory counts, and a parallel interpersonal set that adds minimum turn count and maximum damage
 * in one turn. The class holds data only and has no lookups or logic.
 */
using System.Runtime.Serialization;

// 詳細なプレイヤーステータスのモデル
[System.Serializable]
public class UserDetailModel
{
	[DataMember(Name = "login_days")]
	public int LoginDays;
	[DataMember(Name = "login_continuous_days")]
	public int LoginContinuousDays;
	[DataMember(Name = "total_number_of_battles")]
	public int TotalNumberOfBattles;
	[DataMember(Name = "total_number_of_victories")]
	public int TotalNumberOfVictories;
	[DataMember(Name = "maximum_number_of_contests")]
	public int MaximumNumberOfContests;
	[DataMember(Name = "total_anima_destruction_number")]
	public int TotalAnimaDestructionNumber;
	[DataMember(Name = "interpersonal_total_number_of_battles")]
	public int InterpersonalTotalNumberOfBattles;
	[DataMember(Name = "interpersonal_total_number_of_victories")]
	public int InterpersonalTotalNumberOfVictories;
	[DataMember(Name = "interpersonal_maximum_number_of_contests")]
	public int InterpersonalMaximumNumberOfContests;
	[DataMember(Name = "interpersonal_minimum_number_of_turn")]
	public int InterpersonalMinimumNumberOfTurn;
	[DataMember(Name = "interpersonal_maximum_number_of_damage_in_turn")]
	public int InterpersonalMaximumNumberOfDamageInTurn;
}
