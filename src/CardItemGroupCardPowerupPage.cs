/*
 * Scroll-list row showing one row of the repository's material cards in the powerup layout.
 */
using UnityEngine;

public class CardItemGroupCardPowerupPage : CardItemGroupBase, IScrollItem
{
    public void UpdateItem(int index)
    {
        UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingMaterialCards, CardItemBase.DisplayType.CardPowerup, index);
    }
}
