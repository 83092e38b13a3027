/*
 * Holds the account takeover code returned by the API.
 */
using System.Runtime.Serialization;

// プレイヤー保有引き継ぎコードモデル
#pragma warning disable 0649
[System.Serializable]
public class UserTakeoverModel
{
	[DataMember(Name = "takeover_code")]
	public string TakeoverCode;
}
