/*
 * Scroll-list row showing one row of the cards being edited, passing the editing deck's leader
 * card id to each slot.
 */
using UnityEngine;

public class CardItemGroupEditingCard : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int index)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.editingCards, CardItemBase.DisplayType.DeckEdit, index, SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId);
    }
}
