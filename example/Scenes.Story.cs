using UnityEngine;
using UnityEngine.UI;

/// <summary>The solo pages' scrolls and items and the Adventure scene's parts, as the scene files hold them.</summary>
public static partial class Scenes
{
    static void Wire(SoloMainStoryPage page) => Scroll<ChapterItem>(page, "_scroll", "_button");

    static void Wire(SoloStoryListPage page) => Set(Scroll<StoryItem>(page, "_scroll", "_button", "_advOnly"), "_parent", page);

    static void Wire(SoloLessonPage page) => Set(Scroll<LessonItem>(page, "_scroll", "_info", "_go"), "_parent", page);

    static void Wire(SoloPartnerStoryPage page)
    {
        var content = new GameObject("Content").transform;
        content.SetParent(page.transform);
        Set(page, "_scrollContent", content.gameObject);
        var proto = Part<PartnerStoryItem>(page.transform, "PartnerItem");
        proto.gameObject.SetActive(false);
        Set(proto, "_button", Part<Button>(proto.transform, "_button"));
        Set(page, "_partnerItemProto", proto.gameObject);
    }

    /// <summary>
    /// An InfiniteScrollEx as the page prefabs hold it: a ScrollRect, its content with the scroll, and an item
    /// template whose buttons are its own (each clone gets its own). Returns the template's item.
    /// </summary>
    static TItem Scroll<TItem>(Component page, string field, params string[] buttons) where TItem : Component
    {
        var view = Part<ScrollRect>(page.transform, field);
        var content = new GameObject("Content");
        content.transform.SetParent(view.transform);
        var item = Part<TItem>(content.transform, "Item");
        ((RectTransform)item.transform).sizeDelta = new Vector2(100, 100);
        foreach (var b in buttons) Set(item, b, Part<Button>(item.transform, b));
        var scroll = content.AddComponent<InfiniteScrollEx>();
        scroll.itemBase = (RectTransform)item.transform;
        scroll.instantateItemCount = 4;
        Set(page, field, scroll);
        return item;
    }

    static T Part<T>(Transform parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }
}
