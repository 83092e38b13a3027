using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The card list, power-up, trade, decks, partner and costume jobs, from the start through the pages.
[Collection("engine")]
public class CardsTests
{
    static int[] Shown(Component page) => page.GetComponentsInChildren<CardItemScrollable>().Select(c => c.masterModel.CardId).ToArray();

    [Fact]
    public void CardListSortsFiltersAndOpensTheDetail()
    {
        using var server = StartTests.Boot();
        Journey.CardsHome(server, _ => { });
        Journey.CardMenu("_cardList");
        var list = Player.Wait<CardListPage>();
        // Library cards by element, then id; the 4 copies of each first-level card are the player's.
        Assert.Equal(new[] { 1, 2, 3, 5, 4, 6, 7, 8, 9, 10 }, Shown(list));
        var first = list.GetComponentsInChildren<CardItemScrollable>()[0];
        Assert.Equal("x4", ((Text)Scenes.Get(first, "_num")).text);

        Journey.SortFilter(list, "_sort", d => { Journey.Tab(d, "_category", (int)SortCategory.Power); Journey.Tab(d, "_order", (int)OrderCategory.Desc); }, "_changeSort");
        Assert.Equal(new[] { 10, 6, 9, 4, 5, 8, 3, 7, 2, 1 }, Shown(list));
        Journey.SortFilter(list, "_filter", d => Journey.Toggle(d, "_element", 0), "_changeFilter");
        Assert.Equal(new[] { 2, 1 }, Shown(list));
        // No card is of the star element (5).
        Journey.SortFilter(list, "_filter", d => { Journey.Toggle(d, "_element", 0); Journey.Toggle(d, "_element", 4); }, "_changeFilter");
        Assert.Empty(Shown(list));
        Journey.SortFilter(list, "_filter", d => { }, "_resetFilter");
        Assert.Equal(10, Shown(list).Length);

        var card = list.GetComponentsInChildren<CardItemScrollable>().Single(c => c.masterModel.CardId == 9);
        Player.Tap(card, "_button");
        var detail = Player.Wait<CardDetailDialog>();
        var view = (PagingView)Scenes.Get(detail, "_pagingView");
        Assert.Equal(2, view.pageIndex);
        var page = view.GetComponentsInChildren<LayoutElementEx>().Single(e => e.index == 2);
        Assert.Equal("影の悪魔", ((Text)Scenes.Get(page.GetComponentInChildren<CardItemDetail>(), "_name")).text);
    }
}
