/*
 * Rate strings for four rarities, bound to JSON keys "1" to "4", plus a rare flag.
 */
using System.Runtime.Serialization;

// ガチャの確率モデル
[System.Serializable]
public class UserGachaRateModel
{
	[DataMember(Name = "1")]
	public string Rare1;
	[DataMember(Name = "2")]
	public string Rare2;
	[DataMember(Name = "3")]
	public string Rare3;
	[DataMember(Name = "4")]
	public string Rare4;
	[DataMember(Name = "is_rare")]
	public int IsRare;
}
