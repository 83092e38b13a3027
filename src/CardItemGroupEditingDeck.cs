using UnityEngine;

public class CardItemGroupEditingDeck : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int count)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.GetUserCardModels(), CardItemBase.DisplayType.DeckEdit, count, SingletonMonoBehaviour<UserDataRepository>.Instance.editingDeck.LeaderCardId);
    }
}
