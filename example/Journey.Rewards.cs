using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Journey
{
    /// <summary>The list items shown now, with the model each holds.</summary>
    public static (T Item, M Model)[] Shown<T, M>() where T : Component =>
        UnityEngine.Object.FindObjectsOfType<T>().Where(x => x.gameObject.activeInHierarchy).Select(x => (x, (M)Scenes.Get(x, "_modelCache"))).ToArray();

    public static bool Visible(Component owner, string field) =>
        (Scenes.Get(owner, field) as GameObject ?? ((Component)Scenes.Get(owner, field)).gameObject).activeSelf;

    /// <summary>The present box's list in the tab shown, as the items read.</summary>
    public static (PresentBoxItem Item, UserPresentBoxModel Model)[] Presents(Action<string> log)
    {
        var presents = Shown<PresentBoxItem, UserPresentBoxModel>();
        foreach (var (item, model) in presents)
            log("Present: " + ((Text)Scenes.Get(item, "_itemtext")).text + " " + model.Text + (Visible(item, "_receive") ? " [receive]" : ""));
        return presents;
    }

    /// <summary>The missions of the tab shown, with their progress and state.</summary>
    public static (MissionItem Item, UserMissionModel Model)[] Missions(Action<string> log)
    {
        var missions = Shown<MissionItem, UserMissionModel>();
        foreach (var (item, model) in missions)
            log("Mission: " + model.Name + " " + ((Text)Scenes.Get(item, "_pg")).text + " " + (MissionState)model.State + (Visible(item, "_receive") ? " [receive]" : ""));
        return missions;
    }

    /// <summary>Taps a tab of the page's tab group.</summary>
    public static void TapTab(Component page, string field, int index)
    {
        var tabs = (System.Collections.Generic.List<UI_Tab>)Scenes.Get(Scenes.Get(page, field), "_list");
        Player.Tap(tabs[index], "button");
    }
}
