using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Runs from the title menu, the Home menu and the tutorial, as taps.</summary>
public static partial class Journey
{
    /// <summary>From the Title page of a named player: a tap, the download confirm if one is asked, loading, the Home scene's first page.</summary>
    public static void Enter(Action<string> log)
    {
        Player.Tap(Player.Wait<TitlePage>(), "_panel");
        Player.Until(() => Player.Find<ConfirmDialog>() != null || EngineHost.ActiveScene == "Home", "the download confirm or the Home scene");
        if (Player.Find<ConfirmDialog>() != null)
        {
            log("Download confirm shown");
            Player.Tap(Player.Wait<ConfirmDialog>(), "_submit");
        }
        Player.Until(() => EngineHost.ActiveScene == "Home", "the Home scene");
        log("Home scene loaded, tutorial step " + UserDataRepository.Instance.common.Tutorial);
    }

    /// <summary>Home → footer menu → the takeover page; returns the code it shows.</summary>
    public static string TakeoverCode(Action<string> log)
    {
        Player.Tap(Player.Find<FooterParts>(), "_menu");
        var menu = Player.Wait<MenuTopPage>();
        ((UI_ButtonWithHelp)Scenes.Get(menu, "_takeover")).button.onClick.Invoke();
        var code = ((Text)Scenes.Get(Player.Wait<MenuTakeoverPage>(), "_code")).text;
        log("Takeover page shows the code " + code);
        return code;
    }

    /// <summary>Title → menu → takeover dialog (unless it is open): the code typed and sent. Returns the Title page.</summary>
    public static TitlePage SendCode(string code, Action<string> log)
    {
        var title = Player.Find<TitlePage>();
        if (Player.Find<TopTakeoverDialog>() == null)
        {
            Player.Tap(Player.Wait<TitlePage>(), "_menu");
            Player.Tap(Player.Wait<TopMenuDialog>(), "_takeover");
        }
        var dialog = Player.Wait<TopTakeoverDialog>();
        Player.Type(dialog, "_takeoverCode", code);
        Player.Tap(dialog, "_submit");
        log("Code " + code + " sent");
        return title;
    }

    /// <summary>The result dialog shown: its text read, then closed.</summary>
    public static string CloseResult(Action<string> log)
    {
        var result = Player.Wait<SingleDialog>();
        var text = ((Text)Scenes.Get(result, "_content")).text;
        log("Result: " + text);
        Player.Tap(result, "_cancel");
        return text;
    }

    /// <summary>Waits for the Title scene to be loaded again and its page shown.</summary>
    public static void BackToTitle(TitlePage old, Action<string> log)
    {
        Player.Until(() => old == null && EngineHost.ActiveScene == "Title", "the Title scene loaded again");
        Player.Wait<TitlePage>();
        log("Title page shown again, logged in as " + UserDataRepository.Instance.common.Name);
    }
}
