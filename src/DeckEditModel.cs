/*
 * Request payload pairing a leader card ID with the deck's card ID array.
 */
using System.Runtime.Serialization;

// デッキの編集モデル(API用)
[System.Serializable]
public class DeckEditModel
{
	[DataMember(Name = "leader_card_id")]
	public int LeaderCardId;
	[DataMember(Name = "deck")]
	public int[] Decks;

}
