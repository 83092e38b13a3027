/*
 * Gacha preview data whose card IDs are resolved to card masters once per instance and kept in an
 * instance cache.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;

// ガチャシミュレーションモデル
[System.Serializable]
public class UserGachaContentModel
{
	[DataMember(Name = "cards")]
	public int[] Cards;
	[DataMember(Name = "rate")]
	public UserGachaRateModel[] Rate;

	// カードマスターモデルのキャッシュ
	[IgnoreDataMember]
	private MasterCardModel[] _cardModelsCache;

	// カードマスターの取得
	public MasterCardModel[] GetCardMasters()
	{
		// キャッシュ無しなら生成
		if (_cardModelsCache == null)
		{
			// Looks up each distinct ID only once; First throws if any ID has no master card.
			Dictionary<int, MasterCardModel> searchCache = new Dictionary<int, MasterCardModel>();
			foreach(var cardId in this.Cards)
			{
				if(!searchCache.ContainsKey(cardId))
				{
					searchCache.Add(cardId, SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.First(x => x.CardId == cardId));
				}
			}

			// The result stays parallel to Cards, duplicates included, so IDs 4, 4 and 9 give
			// three entries. Later edits to Cards are not picked up once the cache is built.
			_cardModelsCache = Cards.Select(x=>searchCache[x]).ToArray();
		}

		return _cardModelsCache;
	}
}
