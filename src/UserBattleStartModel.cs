/*
 * Battle start response holding a single integer token.
 */
using System.Runtime.Serialization;

// バトル開始モジュール
[System.Serializable]
public class UserBattleStartModel
{
	[DataMember(Name = "token")]
	public int Token;
}
