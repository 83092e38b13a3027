/*
 * Scroll-list row showing one row of the editing deck's own cards, also passing its leader card
 * id.
 */
using UnityEngine;

public class CardItemGroupEditingDeck : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int index)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels(), CardItemBase.DisplayType.DeckEdit, index, SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId);
    }
}
