using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    private static readonly string[] Rarities = { "N", "R", "SR", "LE" };

    /// <summary>The "Gacha" scene: the effect (its cards load their art through AssetLoader), played by GachaSceneManager with what GachaStartController passed on.</summary>
    private static void RegisterGachaScene()
    {
        EngineHost.RegisterScene("Gacha", () =>
        {
            Managers(Page.UnSpecified);
            Add<AssetLoader>();
            Add<AssetBundleManager>();
            Add<GachaSceneManager>().effectController = Add<GachaEffectController>();
        });
    }

    /// <summary>The effect's stages, each inactive until played: the tap prompt, the opening with a ball a result, and the
    /// rarity effects and cards, three at a time for normal draws and one for single draws.</summary>
    private static void Wire(GachaEffectController effect)
    {
        effect.gachaEffectTapPrefab = Stage(effect, "Tap", 0, false);
        effect.gachaEffectStartPrefab = Stage(effect, "Start", 0, false);
        var balls = Obj(effect.gachaEffectStartPrefab.transform, "GachaBall");
        for (var i = 0; i < 33; i++) foreach (var rarity in Rarities) Obj(Obj(balls.transform, "Ball" + i).transform, rarity);
        effect.gachaEffectNResetPart1Prefab = Stage(effect, "NResetPart1", 3, false);
        effect.gachaEffectSResetPart1Prefab = Stage(effect, "SResetPart1", 1, false);
        effect.gachaEffectNResetPart2Prefab = Stage(effect, "NResetPart2", 3, true);
        effect.gachaEffectSResetPart2Prefab = Stage(effect, "SResetPart2", 1, true);
    }

    private static GameObject Stage(GachaEffectController effect, string name, int cards, bool showCards)
    {
        var stage = Obj(effect.transform, name, false);
        Obj(stage.transform, "effect");
        var canvas = showCards ? Obj(stage.transform, "Canvas") : null;
        for (var i = 0; i < cards; i++)
        {
            foreach (var rarity in Rarities) Obj(Obj(stage.transform, "CardEffect" + i).transform, rarity);
            if (showCards) Card<CardItemDetail>(Obj(canvas.transform, "Card" + i).transform, "CardItemDetail");
        }
        return stage;
    }

    /// <summary>The debug screens that play the effect from the Home scene: in place (TestScript), or in the "Gacha" scene.</summary>
    private static void Wire(DebugData data)
    {
        Add<GoGachaDebugScene>();
        Add<TestScript>().effectController = Add<GachaEffectController>();
    }

    private static void Wire(GachaTopPage page)
    {
        Tabs(page, "_tabGroup", 2);
        OwnParts(Scroll<GachaTopPageBannerItem>(page, "_scroll"));
        Paging(page);
        var banner = PagingView<GachaBannerElement>(page, "Banners", new Vector2(600, 240), page.OnValueChanged);
        Set(banner, "img", banner.GetComponent<Image>());
    }

    /// <summary>The draw panel (normal and rare) and the deck panel, the pickup cards, and the effect with its mask beside the page.</summary>
    private static void Wire(GachaContentPage page)
    {
        Part<Button>(page, "_list").gameObject.AddComponent<UI_SpriteSwitch>();
        foreach (var (panel, groups) in new[] { ("_gacha", 2), ("_deck", 1) })
        {
            var root = Obj(page.transform, panel.TrimStart('_'));
            Set(page, panel, root);
            for (var i = 0; i < groups; i++) DetailGroup(root.transform, i);
        }
        var pickup = Obj(page.transform, "Pickup");
        Set(page, "_pickupRoot", pickup);
        var proto = Card<CardItemScrollable>(pickup.transform, "CardProto").gameObject;
        proto.SetActive(false);
        Set(page, "_cardListItemPoroto", proto);
        Paging(page);
        var banner = PagingView<GachaContentBannerElement>(page, "Banners", new Vector2(600, 240), page.OnValueChanged, ScrollRectPaging.Mode.Edge);
        Set(banner, "img", banner.GetComponent<Image>());
        var effect = Add<GachaEffectController>();
        effect.gameObject.SetActive(false);
        Set(page, "gachaEffectController", effect);
        var mask = new GameObject("GachaMask");
        mask.SetActive(false);
        Set(page, "_mask", mask);
    }

    private static void DetailGroup(Transform parent, int index)
    {
        var group = Obj(parent, "Detail" + index).AddComponent<GachaContentPageDetailItemGroup>();
        Obj(Part<UI_SpriteSwitch>(group, "_title").transform, "Badge");
        Set(group, "_ticket", Part<Text>(Part<Image>(group, "TicketBox", false), "Ticket", false));
        Set(group, "_details", Enumerable.Range(0, 2).Select(i =>
        {
            var item = Obj(group.transform, i == 0 ? "Once" : "Multi").AddComponent<GachaContentPageDetailItem>();
            Part<Button>(item, "_submit");
            Set(item, "_objects", Enumerable.Range(0, 2).Select(j =>
            {
                var cost = Obj(item.transform, "Cost" + j);
                foreach (var text in new[] { "Count", "Num", "Add" }) Obj(cost.transform, text).AddComponent<TextMeshProUGUI>();
                return cost;
            }).ToArray());
            return item;
        }).ToArray());
    }

    private static void Wire(GachaContentDialog dialog)
    {
        var row = Scroll<CardItemGroupGachaContentDialog>(dialog, "_scroll");
        for (var i = 0; i < 5; i++) Card<CardItemScrollable>(row.transform, "Card" + i);
        foreach (var rates in new[] { "_normal", "_rare" })
            Set(dialog, rates, Enumerable.Range(1, 4).Select(i => Part<Text>(dialog, rates + i, false)).ToArray());
    }

    /// <summary>A card cell with its own parts: its texts each in a badge, its images, objects and button.</summary>
    public static T Card<T>(Transform parent, string name) where T : CardItemBase => CardParts.Own(Obj(parent, name).AddComponent<T>());
}
