using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Gacha draws and decks from the footer, the draw effect in place and in the "Gacha" scene.
[Collection("engine")]
public class GachaTests
{
    [Fact]
    public void ADrawIsPaidInGemsAndItsCardsArePlayedShownAndKept()
    {
        using var server = StartTests.Boot();
        // A fixed seed makes the server's draw repeat from run to run.
        server.Random = new System.Random(3);
        Journey.ReachHome(server, _ => { });
        var player = server.Players.Values.Single();
        player.Currencies[11] = 1000;
        Player.Tap(Player.Find<FooterParts>(), "_pack");
        // The list's and the gacha's rotating banners show their pages' images.
        string Banner<T>(Component page) where T : Component => ((UnityEngine.UI.Image)Scenes.Get(page.GetComponentInChildren<T>(), "img")).sprite?.name;
        Assert.Equal("main_001", Banner<GachaBannerElement>(Player.Wait<GachaTopPage>()));
        var page = Journey.OpenGacha(_ => { });
        Assert.Equal("rotate_001", Banner<GachaContentBannerElement>(page));
        Journey.Draw(page, 0, true, _ => { });

        var drawn = UserDataRepository.Instance.displayingGachaResults.Select(r => r.CardId).ToArray();
        Assert.Equal(3, drawn.Length);
        // The server grants the drawn cards in the same order as the results list.
        Assert.Equal(drawn, player.GrantedCards);
        // 1000 before and 900 after, so the draw took 100, and the client shows the same balance.
        Assert.Equal((900, 900), (player.Currencies[11], Journey.Gems()));
        var effect = (GachaEffectController)Scenes.Get(page, "gachaEffectController");
        // The effect's card details, inactive ones included, show the drawn cards first and in
        // order.
        Assert.Equal(drawn, effect.GetComponentsInChildren<CardItemDetail>(true).Take(3).Select(c => c.masterModel.CardId));

        Player.Tap(Player.Find<FooterParts>(), "_back");
        Player.Tap(Player.Wait<GachaContentPage>(), "_list");
        var list = Player.Wait<GachaContentDialog>();
        Assert.Equal(new[] { "0%", "60%", "35%", "5%" }, ((UnityEngine.UI.Text[])Scenes.Get(list, "_rare")).Select(t => t.text));
        var cards = list.GetComponentsInChildren<CardItemScrollable>();
        // Each card in the contents list shows its master power as text.
        Assert.Equal(cards.Select(c => c.masterModel.Power.ToString()), cards.Select(c => ((UnityEngine.UI.Text)Scenes.Get(c, "_power")).text));
    }

    [Fact]
    public void ADeckIsBoughtOnceAndTooFewGemsAreRefusedBeforeAnyRequest()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        var player = server.Players.Values.Single();
        player.Currencies[11] = 600;
        Player.Tap(Player.Find<FooterParts>(), "_shop");
        Player.Tap((Component)Scenes.Get(Player.Wait<ShopTopPage>(), "_deck"), "_button");
        var page = Journey.OpenGacha(_ => { });
        Assert.Equal("スターターデッキ", UserDataRepository.Instance.displayingGacha.Name);
        Player.Tap(Journey.TapDraw(page, "_deck", 0, true), "_submit");
        Player.Tap(Player.Wait<DoubleDialog>(), "_cancel");
        Player.Wait<GachaContentPage>();
        // The deck grants five cards and costs 500, so 600 becomes 100.
        Assert.Equal(new[] { 1, 2, 3, 5, 9 }, player.GrantedCards);
        Assert.Equal(100, player.Currencies[11]);
        // The deck's draw is disabled once it has been bought.
        Assert.Equal(0, UserDataRepository.Instance.displayingGacha.Details[0].Enable);

        Player.Tap(Player.Find<FooterParts>(), "_pack");
        page = Journey.OpenGacha(_ => { });
        var refused = Journey.TapDraw(page, "_gacha", 1, true);
        // With 100 left, the draw at index 1 is refused by a message.
        Assert.StartsWith("ジェムが足りません。", Journey.DialogText(refused));
        Player.Tap(refused, "_cancel");
        Player.Wait<GachaContentPage>();
        // The balance and the granted cards are unchanged by the refused draw.
        Assert.Equal((100, 5), (player.Currencies[11], player.GrantedCards.Count));
    }

    [Fact]
    public void TheDebugScreensPlayTheEffectInPlaceAndInTheGachaScene()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        EngineHost.Step();
        EngineHost.TapGuiButton("GachoEffect N");
        var test = Player.Find<TestScript>();
        // isShowEffect is true while the effect plays in place and false once it has been tapped
        // through.
        Player.Until(() => (bool)Scenes.Get(test, "isShowEffect"), "the effect in place");
        Journey.TapThrough(() => !(bool)Scenes.Get(test, "isShowEffect"));
        Assert.Equal(new[] { 1, 2, 3 }, test.effectController.GetComponentsInChildren<CardItemDetail>(true).Take(3).Select(c => c.masterModel.CardId));

        EngineHost.TapGuiButton("ガチャシーンへ");
        Player.Until(() => EngineHost.ActiveScene == "Gacha", "the Gacha scene");
        // The single draw's card is taken before leaving the scene and checked after the return to
        // Home.
        var single = Player.Find<GachaEffectController>().gachaEffectSResetPart2Prefab.GetComponentInChildren<CardItemDetail>(true);
        Journey.TapThrough(() => EngineHost.ActiveScene == "Home");
        Assert.Equal(11, single.masterModel.CardId);
        Player.Wait<HomePage>();

        // The normal draw's screen plays the first 33 master cards.
        EngineHost.TapGuiButton("ノーマルガチャシーンへ");
        Player.Until(() => EngineHost.ActiveScene == "Gacha", "the Gacha scene");
        Journey.TapThrough(() => EngineHost.ActiveScene == "Home");
        Player.Wait<HomePage>();
    }
}
