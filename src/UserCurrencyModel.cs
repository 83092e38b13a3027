/*
 * Amount held for one currency type, keyed by its numeric Type.
 */
using System.Runtime.Serialization;

// プレイヤー保有カレンシーモデル
[System.Serializable]
public class UserCurrencyModel
{
	[DataMember(Name = "type")]
	public int Type;
	[DataMember(Name = "num")]
	public int Num;
}
