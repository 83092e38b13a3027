using UnityEngine;

public class CardItemGroupCardListPage : CardItemGroupBase, IScrollItem
{
    /// <summary>
    /// count is the row index given by the scroll list.
    /// </summary>
    public void UpdateItem(int count)
    {
        // The same row prefab serves three data sources; the page display type picks which one and
        // how cells draw.
        switch (SingletonMonoBehaviour<UserDataRepository>.Instance.cardListPageDisplayType)
        {
            case CardListPage.DisplayType.CardList:
                UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingCards, CardItemBase.DisplayType.CardList, count);
                break;
            case CardListPage.DisplayType.GachaResult:
                UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingGachaResults, CardItemBase.DisplayType.GachaResult, count);
                break;
            case CardListPage.DisplayType.CardPowerupList:
                UpdateItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingEvolutionCards, CardItemBase.DisplayType.CardPowerupList, count);
                break;
        }
    }

}
