/*
 * One card received from a gacha draw, with its new flag. The master lookup uses First and throws
 * when the card ID is unknown.
 */
using System.Runtime.Serialization;
using System.Linq;

// ガチャ実行後にもらうカード情報のモデル
[System.Serializable]
public class UserGachaResultModel
{
	[DataMember(Name = "card_id")]
	public int CardId;
	[DataMember(Name = "new")]
	public int New;
	public MasterCardModel GetCardMaster()
	{
		return SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.First(x => x.CardId == CardId);
	}
}
