using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The gem list: each item with its buy button and a link back to the page that buys.</summary>
    private static void Wire(ShopContentPage page)
    {
        var item = Scroll<ShopContentItem>(page, "_scroll");
        Set(item, "_parent", page);
        OwnParts(item);
    }
}
