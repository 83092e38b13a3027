using UnityEngine;

public class CardItemGroupCardPowerupPage : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int count)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards, CardItemBase.DisplayType.CardPowerup, count);
    }
}
