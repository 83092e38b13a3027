using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The card list, power-up, trade, decks, partner and costume jobs, from the start through the pages.
[Collection("engine")]
public class CardsTests
{
    /// <summary>
    /// Reads the master card id of each active CardItemScrollable under the page, in hierarchy
    /// order, so comparing the result with an array checks the order the cards are shown in;
    /// inactive cells are left out because includeInactive is not passed.
    /// </summary>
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
        // The filter keeps the power sort chosen above. The first element's two cards, 1 and 2 in
        // the element order asserted earlier, therefore come out as 2 then 1.
        Assert.Equal(new[] { 2, 1 }, Shown(list));
        // No card is of the star element (5).
        Journey.SortFilter(list, "_filter", d => { Journey.Toggle(d, "_element", 0); Journey.Toggle(d, "_element", 4); }, "_changeFilter");
        // Toggling element 0 a second time turns the earlier choice off, so only index 4 is
        // selected and no cell is left.
        Assert.Empty(Shown(list));
        Journey.SortFilter(list, "_filter", d => { }, "_resetFilter");
        // After _resetFilter no element is chosen and all ten cards are back.
        Assert.Equal(10, Shown(list).Length);

        var card = list.GetComponentsInChildren<CardItemScrollable>().Single(c => c.masterModel.CardId == 9);
        Player.Tap(card, "_button");
        var detail = Player.Wait<CardDetailDialog>();
        var view = (PagingView)Scenes.Get(detail, "_pagingView");
        // The detail opens on index 2, which matches card 9's place, third, in the power order
        // asserted above (10, 6, 9, ...).
        Assert.Equal(2, view.pageIndex);
        // The page is picked by its index rather than by its position among the children, so the
        // name checked is the opened card's.
        var page = view.GetComponentsInChildren<LayoutElementEx>().Single(e => e.index == 2);
        Assert.Equal("影の悪魔", ((Text)Scenes.Get(page.GetComponentInChildren<CardItemDetail>(), "_name")).text);

        // With the server out of reach, the list's load shows the network error and returns to the title.
        Journey.Back();
        // Two steps back, first from the detail and then from the list, reach the card top page.
        Journey.Back();
        var top = Player.Wait<CardTopPage>();
        // Stopping the server before the tap makes the list's load fail.
        server.Stop();
        Player.Tap((Component)Scenes.Get(top, "_cardList"), "_button");
        SingleDialog error = null;
        // The assignment inside the condition keeps the found dialog in error for the checks
        // below. The wait holds until that dialog is in the Show state, not merely created.
        Player.Until(() => (error = Player.Find<SingleDialog>()) != null && error.displayState == DisplayState.Show, "the error dialog");
        Assert.StartsWith("エラーコード：440", Journey.DialogText(error));
        Player.Tap(error, "_cancel");
        Player.Until(() => EngineHost.ActiveScene == "Title", "the title");
    }

    [Fact]
    public void PowerUpUsesAFreeCopyAndRaisesTheCard()
    {
        using var server = StartTests.Boot();
        var player = Journey.CardsHome(server, _ => { });
        Journey.CardMenu("_cardList");
        Player.Wait<CardListPage>();
        // Going back to the card top page and in again through _powerUp opens the same list page,
        // this time for choosing the card to raise.
        Player.Tap(Player.Find<FooterParts>(), "_back");
        Player.Tap((Component)Scenes.Get(Player.Wait<CardTopPage>(), "_powerUp"), "_button");
        var list = Player.Wait<CardListPage>();
        // Card 1: three copies in the first deck (marked used), one free.
        var used = list.GetComponentsInChildren<CardItemScrollable>().Single(c => c.evolutionsModel.CardId == 1 && c.evolutionsModel.UsedNum == 3);
        Player.Tap(used, "_button");
        var page = Player.Wait<CardPowerupPage>();
        // The material area holds a single cell: the free copy of card 1, offered as one copy (Num
        // 1) because the other three are used by the deck.
        var material = ((GameObject)Scenes.Get(page, "_parent")).GetComponentsInChildren<CardItemDraggable>().Single();
        Assert.Equal((1, 1), (material.evolutionsModel.CardId, material.evolutionsModel.Num));
        // Dropping the material on the deck area arms the power-up button.
        Journey.Drag(material, (Component)Scenes.Get(page, "_deckArea"), new Vector2(0, 80));
        Assert.True(((Button)Scenes.Get(page, "_powerup")).enabled);

        Player.Tap(page, "_powerup"); // a first-level material: no warning of a Lv2 material
        Player.Until(() => Player.Find<PowerupEffectController>() != null, "the power-up effect");
        Journey.TapScreen();
        var result = Player.Wait<CardPowerupDialog>();
        Assert.Equal(2, result.GetComponentInChildren<CardItemScrollable>().masterModel.CardId);
        // Of the four copies of card 1, one was spent as material and one became card 2. That
        // leaves 4 − 1 − 1 = 2 copies of card 1 and one card 2.
        Assert.Equal((2, 1), (player.Collection[1], player.Collection[2]));
        // The raised copy was one of the deck's three, so the deck now holds two card 1 and one
        // card 2.
        Assert.Equal(new[] { 1, 1, 2 }, player.Decks[0].Cards.Where(c => c <= 2).OrderBy(c => c));

        Player.Tap(result, "_cancel");
        Player.Wait<CardPowerupPage>();
        Player.Tap(Player.Find<FooterParts>(), "_back");
        Player.Wait<CardListPage>();
        Player.Tap(Player.Find<FooterParts>(), "_back");
        Player.Tap((Component)Scenes.Get(Player.Wait<CardTopPage>(), "_cardList"), "_button");
        list = Player.Wait<CardListPage>();
        // Count reads the _num text of the single cell for a card id, in the list just opened
        // again.
        string Count(int id) => ((Text)Scenes.Get(list.GetComponentsInChildren<CardItemScrollable>().Single(c => c.masterModel.CardId == id), "_num")).text;
        // The reopened list shows the new counts, x2 and x1.
        Assert.Equal(("x2", "x1"), (Count(1), Count(2)));
    }

    // Nothing links to the trade page and its buttons do nothing: it is opened as UIManager would be asked to.
    [Fact]
    public void TradePageTalksInShopMode()
    {
        using var server = StartTests.Boot();
        Journey.CardsHome(server, _ => { });
        UIManager.Instance.ShowPage(Page.CardTrade);
        Player.Wait<CardTradePage>();
        // isShopMode is a static flag, so it is read from the action class itself rather than from
        // the page.
        Assert.True(HutongGames.PlayMaker.Actions.L2DSelectAndPlay.isShopMode);
        // While the page is shown, the Live2D view loads the model named Doctor_1 in place of the
        // partner model that Home shows at the end of the test.
        Assert.Equal("Doctor_1", Scenes.Get(L2DDraw.Instance, "loadedName"));
        // Single demands exactly one source on the shop cue sheet, and its cue has to be one of
        // the two greetings.
        var shop = Object.FindObjectsOfType<CriAtomSource>().Single(s => s.cueSheet == Assets.CRISoundPlayer.ShopCueSheet);
        Assert.Contains(shop.cueName, new[] { "Shop_Hello", "Shop_Welcome" });

        Player.Tap(Player.Find<FooterParts>(), "_back");
        // Leaving switches the same source's cue to the farewell line.
        Player.Until(() => shop.cueName == "Shop_Bye", "the leaving line");
        foreach (var line in shop.playbacks.ToArray()) line.Stop(); // the line ends
        Player.Wait<HomePage>();
        // Back on Home the flag is off and the partner's model is loaded again.
        Assert.False(HutongGames.PlayMaker.Actions.L2DSelectAndPlay.isShopMode);
        Assert.Equal("live2d/partner_001", Scenes.Get(L2DDraw.Instance, "loadedName"));
    }

    /// <summary>
    /// Finds a draggable cell of the named list field by user card id. First takes the first match
    /// among copies and throws when the card is not in that list.
    /// </summary>
    static CardItemDraggable Cell(DeckEditPage page, string list, int cardId) =>
        ((Component)Scenes.Get(page, list)).GetComponentsInChildren<CardItemDraggable>().First(c => c.userModel.CardId == cardId);

    [Fact]
    public void DecksAreEditedAndComeBack()
    {
        using var server = StartTests.Boot();
        var player = Journey.CardsHome(server, _ => { });
        Journey.CardMenu("_deck");
        var rows = Player.Wait<DeckTopPage>().GetComponentsInChildren<DeckItem>();
        // At the start only the first deck is marked as in use.
        Assert.Equal(new[] { true, false, false }, rows.Select(r => ((GameObject)Scenes.Get(r, "_use")).activeSelf));

        // The first deck's sleeve.
        Player.Tap(rows[0], "_setup");
        var sleeves = Player.Wait<DeckDialog>();
        // The second sleeve in the dialog is chosen, and the name label changes once that choice
        // is saved.
        Player.Tap(sleeves.GetComponentsInChildren<CardSleeveItem>()[1], "_submit");
        Player.Until(() => ((Text)Scenes.Get(sleeves, "_cardSleeveName")).text == "星空スリーブ", "the sleeve saved");
        Player.Tap(sleeves, "_cancel");
        // The deck row shows the new sleeve after the dialog closes.
        Player.Until(() => ((Text)Scenes.Get(rows[0], "_cardSleeveText")).text == "星空スリーブ", "the sleeve shown");

        // The second deck: renamed, then filled by dragging cards in and out.
        Player.Tap(rows[1], "_detail");
        var detail = Player.Wait<DeckDetailPage>();
        Player.Tap(detail, "_changeName");
        var input = Player.Wait<InputDialog>();
        Player.Type(input, "_input", "速攻");
        Player.Tap(input, "_submit");
        Player.Until(() => ((Text)Scenes.Get(detail, "_deckName")).text == "速攻", "the name saved");
        Player.Tap(Player.Wait<DeckDetailPage>(), "_freeEdit");
        var edit = Player.Wait<DeckEditPage>();
        var deckArea = (Component)Scenes.Get(edit, "_deckArea");
        var listArea = (Component)Scenes.Get(edit, "_listArea");
        foreach (var id in new[] { 9, 4, 4 }) Journey.Drag(Cell(edit, "_cardList", id), deckArea, new Vector2(0, 80));
        // The first card dropped into an empty deck becomes its leader: after dropping 9, 4, 4 the
        // deck reads "9,4,4" with leader 9.
        Assert.Equal(("9,4,4", 9), (UserDataRepository.Instance.editingDeck.Cards, UserDataRepository.Instance.editingDeck.LeaderCardId));
        Journey.Drag(Cell(edit, "_deckList", 9), listArea, new Vector2(0, -80)); // the leader's last copy leaves
        // With card 9 gone, the lead passes to 4, which is now first in the deck.
        Assert.Equal(("4,4", 4), (UserDataRepository.Instance.editingDeck.Cards, UserDataRepository.Instance.editingDeck.LeaderCardId));
        Player.Tap(edit, "_save");
        Player.Tap(Player.Wait<DeckSetDialog>(), "_yes");
        // Saving and accepting the dialog makes this deck the one in use. The client's DeckId
        // counts from 1 (2 here), while player.Decks is indexed from 0.
        Player.Until(() => (UserDataRepository.Instance.common.DeckId, UserDataRepository.Instance.common.LeaderCardId) == (2, 4), "the deck in use");
        Assert.Equal(("4,4", 4), (string.Join(",", player.Decks[1].Cards), player.Decks[1].LeaderCardId));
        Player.Tap(edit, "_all");
        Player.Tap(edit, "_save");
        // Emptying the deck with _all and saving brings up a SingleDialog instead of the set
        // dialog. After that dialog closes, the empty deck is still saved, with leader 0.
        Player.Tap(Player.Wait<SingleDialog>(), "_cancel");
        Player.Until(() => player.Decks[1].Cards.Count == 0 && player.Decks[1].LeaderCardId == 0, "the emptied deck saved");

        // Auto-built: each rule's order, led by its first card.
        Player.Tap(Player.Find<FooterParts>(), "_back");
        detail = Player.Wait<DeckDetailPage>();
        foreach (var (button, leader) in new[] { ("_balance", 1), ("_assist", 3), ("_power", 9) })
        {
            Player.Tap(detail, "_autoEdit");
            Player.Tap(Player.Wait<DeckAutoDialog>(), button);
            // Each build is waited for on both sides: the record's leader, and the first card the
            // detail page shows.
            Player.Until(() => player.Decks[1].LeaderCardId == leader && Shown(detail).FirstOrDefault() == leader, "the deck built by " + button);
        }
        // Only the last build, by power, remains: three copies each of 9, 4, 3, 7 and 1, fifteen
        // cards in all.
        Assert.Equal(new[] { 9, 9, 9, 4, 4, 4, 3, 3, 3, 7, 7, 7, 1, 1, 1 }, player.Decks[1].Cards);

        // The leader chosen in the card detail.
        EngineHost.Step();
        // Card 7 is opened from the deck's own list, and pressing _leader on its current page
        // makes it the leader without entering the edit page.
        Player.Tap(detail.GetComponentsInChildren<CardItemScrollable>().First(c => c.masterModel.CardId == 7), "_button");
        var view = (PagingView)Scenes.Get(Player.Wait<CardDetailDialog>(), "_pagingView");
        Player.Tap(view.GetComponentsInChildren<LayoutElementEx>().Single(e => e.index == view.pageIndex).GetComponentInChildren<CardItemDetailElement>(), "_leader");
        Player.Until(() => player.Decks[1].LeaderCardId == 7, "the leader saved");
        Player.Tap(Player.Find<FooterParts>(), "_back");

        // The next start loads them back.
        EngineHost.LoadScene("Title");
        Player.Tap(Player.Wait<TitlePage>(), "_panel");
        Player.Wait<HomePage>();
        Journey.CardMenu("_deck");
        rows = Player.Wait<DeckTopPage>().GetComponentsInChildren<DeckItem>();
        // The rename, the deck in use and the first deck's sleeve all come back after the restart.
        Assert.Equal(new[] { "デッキ1", "速攻", "デッキ3" }, rows.Select(r => ((Text)Scenes.Get(r, "_deckText")).text));
        Assert.Equal(new[] { false, true, false }, rows.Select(r => ((GameObject)Scenes.Get(r, "_use")).activeSelf));
        Assert.Equal("星空スリーブ", ((Text)Scenes.Get(rows[0], "_cardSleeveText")).text);
        Player.Tap(rows[1], "_detail");
        // Card 7, now the leader, heads the shown list ahead of card 9, which led the power build.
        Assert.Equal(new[] { 7, 7, 7, 9, 9, 9 }, Shown(Player.Wait<DeckDetailPage>()).Take(6));
    }

    [Fact]
    public void PartnerAndCostumeAreChosenAndShownOnHome()
    {
        using var server = StartTests.Boot();
        var player = Journey.CardsHome(server, _ => { });
        Player.Tap(Player.Find<HomePage>(), "_solo");
        Player.Tap((Component)Scenes.Get(Player.Wait<SoloTopPage>(), "_partner"), "_button");
        var page = Player.Wait<SoloPartnerPage>();
        // Rows queries the page afresh on each call, so it sees the rows of whichever tab is
        // shown.
        PartnerOrCostumeItem[] Rows() => page.GetComponentsInChildren<PartnerOrCostumeItem>();
        // A row counts as locked while its _lock object is active.
        bool Locked(PartnerOrCostumeItem row) => ((GameObject)Scenes.Get(row, "_lock")).activeSelf;
        // The third partner waits for main quest 2 to be cleared.
        Assert.Equal(new[] { false, false, true }, Rows().Select(Locked));

        Player.Tap(Rows()[1], "_button");
        Player.Until(() => UserDataRepository.Instance.common.PartnerId == 2, "the partner saved");
        Player.Tap(Rows()[2], "_button");
        EngineHost.RunFrames(10);
        // Tapping the locked third row and letting ten frames pass leaves the partner at 2.
        Assert.Equal(2, player.PartnerId);

        Journey.Tab(page, "_tab", 1);
        // The costume tab lists two rows for partner 2, and the second of them is locked.
        Player.Until(() => Rows().Length == 2, "the partner's costumes");
        Assert.Equal(new[] { false, true }, Rows().Select(Locked));
        Player.Tap(Rows()[1], "_button");
        EngineHost.RunFrames(10);
        // The locked costume is refused in the same way, so the costume stays 1.
        Assert.Equal(1, player.CostumeId);
        Player.Tap(Rows()[0], "_button");
        // The first costume row saves costume id 3, and the view then previews the model
        // partner_002.
        Player.Until(() => UserDataRepository.Instance.common.CostumeId == 3, "the costume saved");
        Player.Until(() => (string)Scenes.Get(L2DDraw.Instance, "loadedName") == "live2d/partner_002", "the costume previewed");

        // The next start's Home draws the chosen partner in the chosen costume.
        EngineHost.LoadScene("Title");
        Player.Tap(Player.Wait<TitlePage>(), "_panel");
        Player.Wait<HomePage>();
        Assert.Equal((2, 3), (UserDataRepository.Instance.common.PartnerId, UserDataRepository.Instance.common.CostumeId));
        // Home after the restart loads the model of the chosen partner in the chosen costume.
        Assert.Equal("live2d/partner_002", Scenes.Get(L2DDraw.Instance, "loadedName"));
    }
}

