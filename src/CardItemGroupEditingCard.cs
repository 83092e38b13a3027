using UnityEngine;

public class CardItemGroupEditingCard : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int count)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.editingCards, CardItemBase.DisplayType.DeckEdit, count, SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId);
    }
}
