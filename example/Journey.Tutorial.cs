using System;
using UnityEngine;

public static partial class Journey
{
    /// <summary>
    /// From quest 1 in the Adventure scene: its story, the tutorial battle won, the result, its end story (step 4),
    /// then Home's download confirm, loading (step 5) and the tutorial window.
    /// </summary>
    public static void Tutorial(Action<string> log)
    {
        ReadScenario(log);
        WinAgainstPassiveCpu(log);
        log("Battle type " + (int)Battle.BattleManager.Instance.BattleType + " won, tutorial step " + UserDataRepository.Instance.common.Tutorial);
        BattleUntil(() => Player.Find<BattleResultStoryPage>() != null, "the story result");
        Player.Tap(Player.Wait<BattleResultStoryPage>(), "_next");
        log("Story result shown");
        ReadScenario(log);
        Player.Until(() => EngineHost.ActiveScene == "Home", "the Home scene");
        log("Home scene loaded, tutorial step " + UserDataRepository.Instance.common.Tutorial);
        Player.Tap(Player.Wait<ConfirmDialog>(), "_submit");
        log("Download confirm accepted");
        var loading = Player.Wait<LoadingPage>();
        log("Loading page shown, tip: " + ((UnityEngine.UI.Image)Scenes.Get(loading.GetComponentInChildren<TipsItem>(), "tipsImg")).sprite.name);
        var window = Player.Wait<TutorialWindowPage>();
        log("HomeInit routed to the tutorial window " + Scenes.Get(window, "key") + ", tutorial step " + UserDataRepository.Instance.common.Tutorial);
    }
}
