/*
 * Card model that also counts copies used in the evolution deck, tracks a UI selection flag, and
 * caches card masters in its own static dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;

// 進化合成で所持しているカードと使用したカードの同梱モデル
[System.Serializable]
public class EvolutionsCardModel : UserCardModel
{
	[DataMember(Name = "used_num")]
	public int UsedNum;		// 進化錬成デッキに入っている数
	[IgnoreDataMember]
	public bool isSelected;

	[IgnoreDataMember]
	static Dictionary<int, MasterCardModel> _modelCache = new Dictionary<int, MasterCardModel>();

	/// <summary>
	/// This hides the base method rather than overriding it, so a call through a UserCardModel
	/// reference uses the base class cache instead of this one.
	/// </summary>
	public new MasterCardModel GetCardMaster()
	{
		if (!_modelCache.ContainsKey(CardId))
		{
			MasterCardModel master = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterCards.FirstOrDefault(x => x.CardId == CardId);
			_modelCache.Add(CardId, master);
		}
		return _modelCache[CardId];
	}

	// 選択済みかどうか
	public bool InDeckCard()
	{
		return UsedNum >= 1;
	}
}
