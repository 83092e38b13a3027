using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Journey
{
    /// <summary>Home → Solo → the main story's chapter → its quest list, which lists the chapter's quests.</summary>
    public static SoloStoryListPage MainStoryList(Action<string> log)
    {
        Player.Tap(Player.Wait<HomePage>(), "_solo");
        Player.Tap((UI_ButtonWithHelp)Scenes.Get(Player.Wait<SoloTopPage>(), "_storyMain"), "_button");
        Player.Wait<SoloMainStoryPage>();
        Player.Tap(Player.Find<ChapterItem>(), "_button");
        var list = Player.Wait<SoloStoryListPage>();
        log("Quests: " + string.Join(", ", UserDataRepository.Instance.displayingStoryQuests.Select(q => q.GetQuestMaster().Name + " (state " + q.State + ")")));
        return list;
    }

    /// <summary>Home → Solo → the partner stories → the partner's quest list.</summary>
    public static SoloStoryListPage PartnerStoryList(Action<string> log)
    {
        Player.Tap(Player.Wait<HomePage>(), "_solo");
        Player.Tap((UI_ButtonWithHelp)Scenes.Get(Player.Wait<SoloTopPage>(), "_storyPartner"), "_button");
        Player.Wait<SoloPartnerStoryPage>();
        Player.Tap(Player.Find<PartnerStoryItem>(), "_button");
        var list = Player.Wait<SoloStoryListPage>();
        log("Partner quests: " + string.Join(", ", UserDataRepository.Instance.displayingPartnerQuests.Select(q => q.GetQuestMaster().Name)));
        return list;
    }

    /// <summary>The item of the scroll showing that index (as laid out, one item per index).</summary>
    public static T Item<T>(Component page, int index, string scroll = "_scroll") where T : Component =>
        ((InfiniteScroll)Scenes.Get(page, scroll)).itemList.Where(x => x.gameObject.activeSelf).Select(x => x.GetComponent<T>()).ElementAt(index);

    /// <summary>Reads the scenario line by line, a tap a line, until the Adventure scene moves on.</summary>
    public static void ReadScenario(Action<string> log)
    {
        Player.Until(() => EngineHost.ActiveScene == "Adventure", "the Adventure scene");
        var lines = 0;
        Player.Until(() =>
        {
            var engine = Player.Find<Utage.AdvEngine>();
            if (engine == null) return true;
            if (!engine.UiManager.IsInputTrig) { engine.UiManager.IsInputTrig = true; lines++; }
            return false;
        }, "the scenario's end");
        log("Scenario read (" + lines + " taps), next scene " + EngineHost.ActiveScene);
    }
}
