/*
 * Holds an owned card ID and count, looks up its card master through a static per-ID cache, and
 * merges or removes its count within a card array. UserDeckModel uses these merge steps to edit
 * its deck strings.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;

// プレイヤーカード情報モデル
[System.Serializable]
public class UserCardModel
{
	[DataMember(Name = "card_id")]
	public int CardId;
	[DataMember(Name = "num")]
	public int Num;

	[IgnoreDataMember]
	static Dictionary<int, MasterCardModel> _modelCache = new Dictionary<int, MasterCardModel>();

	public MasterCardModel GetCardMaster()
	{
		if (!_modelCache.ContainsKey(CardId))
		{
			MasterCardModel master = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.FirstOrDefault(x => x.CardId == CardId);
			_modelCache.Add(CardId, master);
		}
		return _modelCache[CardId];
	}

	// カード配列と自身のカードを合体させたカード配列を作成する
	public UserCardModel[] AddSelf(UserCardModel[] userCardModels)
	{
		// ToList copies references only, so a matched element is the same object as in the input
		// array, and its Num change shows there too.
		var resultList = userCardModels.ToList();
		var matchCardModel= resultList.FirstOrDefault(x => x.CardId == CardId);
		if (matchCardModel == null)
		{
			resultList.Add(this);
		}
		else
		{
			resultList[resultList.IndexOf(matchCardModel)].Num += Num;
		}
		return resultList.ToArray();
	}

	// カード配列から自身のカードを差し引いたカード配列を作成する
	public UserCardModel[] SubtractSelf(UserCardModel[] userCardModels)
	{
		var resultList = userCardModels.ToList();
		// First throws when the card is absent. For example, an entry with Num 3 minus Num 1 keeps
		// 2, while minus 3 or more removes the entry.
		var matchCardModel= resultList.First(x => x.CardId == CardId);
		if (matchCardModel.Num > Num)
		{
			resultList[resultList.IndexOf(matchCardModel)].Num -= Num;
		}
		else
		{
			resultList.Remove(matchCardModel);
		}
		return resultList.ToArray();
	}
}
