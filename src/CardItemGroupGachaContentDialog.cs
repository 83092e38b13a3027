/*
 * Scroll-list row showing one row of the displayed gacha's card masters as gacha content.
 */
using UnityEngine;

public class CardItemGroupGachaContentDialog : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int index)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.GetCardMasters(), CardItemBase.DisplayType.GachaContent, index);
    }
}
