using System;
using UnityEngine;

/// <summary>The player's runs through the game, as taps.</summary>
public static partial class Journey
{
    /// <summary>Title, a tap, the terms accepted, login, name entry, download, loading, Home.</summary>
    public static void NewPlayer(string name, Action<string> log)
    {
        var title = Player.Wait<TitlePage>();
        log("Title page shown");
        Player.Tap(title, "_panel");
        var terms = Player.Wait<AgreementWebViewDialog>();
        log("Terms shown: " + Player.Find<UniWebView>().Url);
        Player.Tap(terms, "_submit");
        var input = Player.Wait<InputDialog>();
        log("Name entry shown");
        Player.Type(input, "_input", name);
        Player.Tap(input, "_submit");
        Player.Until(() => EngineHost.ActiveScene == "Adventure", "the Adventure scene");
        log("Named " + UserDataRepository.Instance.common.Name + ", tutorial step " + UserDataRepository.Instance.common.Tutorial
            + ": quest " + UserDataRepository.Instance.playingQuest.QuestId + " starts in the Adventure scene");
    }

    /// <summary>A player past the tutorial's story and battle (step 4): download, loading, then Home.</summary>
    public static void Download(Action<string> log)
    {
        Player.Wait<TitlePage>();
        log("Title page shown, logged in as " + UserDataRepository.Instance.common.Name);
        Player.Tap(Player.Find<TitlePage>(), "_panel");
        var confirm = Player.Wait<ConfirmDialog>();
        log("Download confirm shown");
        Player.Tap(confirm, "_submit");
        Player.Wait<LoadingPage>();
        log("Loading page shown");
        Player.Until(() => EngineHost.ActiveScene == "Home", "the Home scene");
        log("Home scene loaded, tutorial step " + UserDataRepository.Instance.common.Tutorial);
        var window = Player.Wait<TutorialWindowPage>();
        log("HomeInit routed to the tutorial window " + Scenes.Get(window, "key"));
    }

    /// <summary>The game started again: the stored uuid logs in on the title, then a tap routes by the tutorial step.</summary>
    public static void Restart(Action<string> log)
    {
        EngineHost.LoadScene("Title");
        var title = Player.Wait<TitlePage>();
        log("Started again: logged in by the stored uuid as " + UserDataRepository.Instance.common.Name);
        Player.Tap(title, "_panel");
        Player.Until(() => EngineHost.ActiveScene == "Home", "the Home scene");
        var window = Player.Wait<TutorialWindowPage>();
        log("HomeInit routed to the tutorial window " + Scenes.Get(window, "key") + ", tutorial step " + UserDataRepository.Instance.common.Tutorial);
    }
}
