using UnityEngine;

/// <summary>The solo pages' scrolls and items and the Adventure scene's parts, as the scene files hold them.</summary>
public static partial class Scenes
{
    static void Wire(SoloMainStoryPage page) => Scroll<ChapterItem>(page, "_scroll", "_button", "_imageList");

    static void Wire(SoloStoryListPage page) => Set(Scroll<StoryItem>(page, "_scroll", "_button", "_advOnly", "_badge", "_next"), "_parent", page);

    static void Wire(SoloLessonPage page) => Set(Scroll<LessonItem>(page, "_scroll", "_info", "_go"), "_parent", page);

    static void Wire(SoloPartnerStoryPage page)
    {
        Set(page, "_scrollContent", Obj(page.transform, "Content"));
        var proto = Part<PartnerStoryItem>(page.transform, "PartnerItem");
        proto.gameObject.SetActive(false);
        OwnParts(proto);
        Set(page, "_partnerItemProto", proto.gameObject);
    }
}
