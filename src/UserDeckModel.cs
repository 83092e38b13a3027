/*
 * Deck stored as a comma-separated string of card IDs, one entry per copy. Edits parse it into
 * counted card models, merge or remove a card with UserCardModel, and write the string back.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;

// プレイヤー保有デッキモデル
[System.Serializable]
public class UserDeckModel
{
	[DataMember(Name = "deck_id")]
	public int DeckId;
	[DataMember(Name = "name")]
	public string Name;
	/// <summary>
	/// Comma-separated IDs; for example, "3,3,7" means two copies of card 3 and one of card 7.
	/// </summary>
	[DataMember(Name = "cards")]
	public string Cards;
	[DataMember(Name = "sleeve_id")]
	public int SleeveId;
	[DataMember(Name = "leader_card_id")]
	public int LeaderCardId;	// リーダーカードのカードID（ユニークIDではない）
	// 持っているカード数のリストを取得
	public UserCardModel[] GetUserCardModels()
	{
		if (string.IsNullOrEmpty(Cards))
		{
			return new UserCardModel[0];
		}
		Dictionary<int, int> checker = new Dictionary<int, int>();
		// int.Parse throws on any non-numeric piece, including the empty piece left by a trailing
		// comma.
		IEnumerable<int> cardIds = Cards.Split(new[] { ',' }).Select(int.Parse);
		foreach (var cardId in cardIds)
		{
			if (!checker.ContainsKey(cardId))
			{
				checker.Add(cardId, 0);
			}
			checker[cardId] += 1;
		}
		// リーダーカードが先頭になるように
		return checker.Select(x => new UserCardModel { CardId = x.Key, Num = x.Value }).OrderByDescending(x => x.CardId == LeaderCardId).ToArray();
	}
	// スリーブモデルを取得
	public UserCardSleeveModel GetUserCardSleeveModel()
	{
		var result = SingletonMonoBehaviour<UserDataRepository>.Instance.cardSleeves.FirstOrDefault(x => x.SleeveId == SleeveId);
		return result;
	}
	// カード追加/削除
	public void SetCardIdString(UserCardModel[] cards)
	{
		// カード配列を1枚づつに展開して処理
		SetCardIdString(cards.SelectMany(x => Enumerable.Repeat(x.CardId, x.Num)).ToArray());
	}
	// カードIDの配列を結合
	public void SetCardIdString(int[] cardIds)
	{
		Cards = string.Join(",", cardIds.Select(x => x.ToString()).ToArray());
	}
	// カード追加
	public void AddCard(UserCardModel card)
	{
		// GetUserCardModels builds fresh models, so the merge in AddSelf changes only those copies
		// before they are rewritten into Cards.
		SetCardIdString(card.AddSelf(GetUserCardModels()));
	}
	// カード削除
	public void SubtractCard(UserCardModel card)
	{
		SetCardIdString(card.SubtractSelf(GetUserCardModels()));
	}
}
