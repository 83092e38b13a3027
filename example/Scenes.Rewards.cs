using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Tabs for presents to receive and received ones, the list, and the badge counting those to receive.</summary>
    private static void Wire(PresentBoxPage page)
    {
        Tabs(page, "_tab", 2);
        var item = Scroll<PresentBoxItem>(page, "_scroll");
        Set(item, "_presentPage", page);
        OwnParts(item);
        Set(page, "_badge", Part<Text>(Part<Image>(page, "Badge", false), "Num", false));
    }

    /// <summary>Tabs for normal, daily and event missions, and the list; an item's deadline sits in a frame of its own.</summary>
    private static void Wire(MissionPage page)
    {
        Tabs(page, "_tab", 3);
        var item = Scroll<MissionItem>(page, "_scroll");
        Set(item, "_missionPage", page);
        Set(item, "_dateTime", Part<Text>(Part<Image>(item, "Deadline", false), "DateTime", false));
        OwnParts(item);
    }
}
