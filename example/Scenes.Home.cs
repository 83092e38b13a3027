using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The cross-fade's materials and the raw images they are drawn on.</summary>
    private static void Wire(L2DCrossFade c)
    {
        Set(c, "resMasterMat", new[] { new Material((Shader)null) });
        Set(c, "resShadowrMat", new Material((Shader)null));
        c.uGUIRawMaster = new GameObject("RawMaster", typeof(RawImage));
        c.uGUIRawShadow = new GameObject("RawShadow", typeof(RawImage));
    }

    /// <summary>The Home page's badge counts, each inside its badge.</summary>
    private static void Wire(HomePage c)
    {
        foreach (var field in new[] { "_presentNum", "_missionNum", "_newsNum" })
        {
            var badge = new GameObject(field + "Badge").transform;
            badge.SetParent(c.transform);
            var text = new GameObject(field, typeof(Text));
            text.transform.SetParent(badge);
            Set(c, field, text.GetComponent<Text>());
        }
    }
}
