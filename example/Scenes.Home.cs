using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The Home scene's Live2D objects and the footer, beside the HomeScene object.</summary>
    private static void Wire(HomeScene scene)
    {
        Add<L2DCameraCtrl>();
        var fade = Add<L2DCrossFade>();
        Set(fade, "resMasterMat", new[] { new Material((Shader)null) });
        foreach (var raw in new[] { "uGUIRawMaster", "uGUIRawShadow" }) Set(fade, raw, Part<RawImage>(fade, raw, false).gameObject);
        Add<L2DDraw>();
        Add<FooterParts>();
    }

    /// <summary>The badges, each a text inside the badge it shows or hides.</summary>
    private static void Wire(HomePage page)
    {
        foreach (var badge in new[] { "_presentNum", "_newsNum", "_missionNum" }) Set(page, badge, Part<Text>(Part<Image>(page, badge + "Badge", false), "Text", false));
    }

    /// <summary>A child object of the owner carrying a T, set into the owner's field of that name.</summary>
    public static T Part<T>(Component owner, string field, bool set = true) where T : Component
    {
        var go = new GameObject(field.TrimStart('_'));
        go.transform.SetParent(owner.transform);
        var part = go.GetComponent<T>() ?? go.AddComponent<T>();
        if (set) Set(owner, field, part);
        return part;
    }
}
