using UnityEngine;
using UnityEngine.UI;

/// <summary>What the Home page needs, minimal: the Live2D drawer and its cross-fade (two RawImages, a material), the footer.</summary>
public static partial class Scenes
{
    private static void Wire(HomeScene scene)
    {
        Add<L2DDraw>();
        Add<L2DCrossFade>();
        Add<L2DCameraCtrl>();
        Add<FooterParts>();
    }

    /// <summary>The badges' numbers, each inside its badge.</summary>
    private static void Wire(HomePage page)
    {
        foreach (var field in new[] { "_presentNum", "_newsNum", "_missionNum" })
        {
            var badge = new GameObject(field + "Badge");
            badge.transform.SetParent(page.transform);
            var number = new GameObject(field, typeof(Text));
            number.transform.SetParent(badge.transform);
            Set(page, field, number.GetComponent<Text>());
        }
    }

    private static void Wire(L2DCrossFade fade)
    {
        fade.uGUIRawMaster = new GameObject("RawMaster", typeof(RawImage));
        fade.uGUIRawShadow = new GameObject("RawShadow", typeof(RawImage));
        Set(fade, "resMasterMat", new[] { new Material((Shader)null) });
    }
}
