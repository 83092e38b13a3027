/*
 * Card granted by a serial code, with its new flag.
 */
using System.Runtime.Serialization;

// プレイヤー保有シリアルコードモデル
[System.Serializable]
public class UserSerialcodeModel
{
	[DataMember(Name = "card_id")]
	public int CardId;
	[DataMember(Name = "new")]
	public int New;
}
