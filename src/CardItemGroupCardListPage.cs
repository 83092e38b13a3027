/*
 * Scroll-list row that fills its card slots from the repository list matching the card list page's
 * current display type.
 */
using UnityEngine;

public class CardItemGroupCardListPage : CardItemGroupBase, IScrollItem
{
    /// <summary>
    /// index is the row index given by the scroll list.
    /// </summary>
    public void UpdateItem(int index)
    {
        // The same row index pages whichever list is chosen; any other display type leaves the
        // slots unchanged.
        switch (SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType)
        {
            case CardListPage.DisplayType.CardList:
                UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingCards, CardItemBase.DisplayType.CardList, index);
                break;
            case CardListPage.DisplayType.GachaResult:
                UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaResults, CardItemBase.DisplayType.GachaResult, index);
                break;
            case CardListPage.DisplayType.CardPowerupList:
                UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingEvolutionCards, CardItemBase.DisplayType.CardPowerupList, index);
                break;
        }
    }

}
