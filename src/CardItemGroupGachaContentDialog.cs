using UnityEngine;

public class CardItemGroupGachaContentDialog : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int count)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaContent.GetCardMasters(), CardItemBase.DisplayType.GachaContent, count);
    }
}
