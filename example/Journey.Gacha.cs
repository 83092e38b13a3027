using System;
using System.Linq;
using UnityEngine;

public static partial class Journey
{
    /// <summary>From the gacha list (its Gacha or Deck tab): the first banner opens the gacha's page.</summary>
    public static GachaContentPage OpenGacha(Action<string> log)
    {
        Player.Wait<GachaTopPage>();
        log("Gacha list: " + string.Join(", ", UserDataRepository.Instance.gachas.Select(g => g.Name)));
        Player.Tap(Player.Find<GachaTopPageBannerItem>(), "_submit");
        var page = Player.Wait<GachaContentPage>();
        log("Gacha page: " + UserDataRepository.Instance.displayingGacha.Name + ", gems " + Gems());
        return page;
    }

    /// <summary>Taps a draw (or buy) button of the panel's detail group, once or multi; returns the confirm dialog.</summary>
    public static DoubleDialog TapDraw(GachaContentPage page, string panel, int group, bool once)
    {
        var root = (GameObject)Scenes.Get(page, panel);
        var item = root.GetComponentsInChildren<GachaContentPageDetailItem>()[group * 2 + (once ? 0 : 1)];
        Player.Tap(item, "_submit");
        return Player.Wait<DoubleDialog>();
    }

    /// <summary>A draw confirmed: the results in the card list while the effect plays, tapped through to its end.</summary>
    public static void Draw(GachaContentPage page, int group, bool once, Action<string> log)
    {
        var confirm = TapDraw(page, "_gacha", group, once);
        log("Confirm: " + DialogText(confirm));
        Player.Tap(confirm, "_submit");
        Player.Wait<CardListPage>();
        var effect = (GachaEffectController)Scenes.Get(page, "gachaEffectController");
        log("Results: " + string.Join(", ", UserDataRepository.Instance.displayingGachaResults.Select(r => r.GetCardMaster().Name + (r.New == 1 ? " (new)" : ""))));
        TapThrough(() => !effect.gameObject.activeSelf);
        log("Effect played, gems " + Gems());
    }

    /// <summary>Taps the screen every few frames until the effect is over.</summary>
    public static void TapThrough(Func<bool> over)
    {
        Player.Until(() =>
        {
            EngineHost.MouseButtonDown = EngineHost.FrameCount % 10 == 0;
            return over();
        }, "the end of the gacha effect");
    }

    public static int Gems() => UserDataRepository.Instance.currencies.Where(c => c.Type == 21).Sum(c => c.Num);

    public static string DialogText(Component dialog) => ((UnityEngine.UI.Text)Scenes.Get(dialog, "_content")).text;
}
