using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Home scene's hub, news, profile, level, menu and Live2D objects, set up as the scene file holds them.
/// </summary>
public static partial class Scenes
{
    static void Wire(HomePage page)
    {
        // Each badge's number sits inside the badge, which the page shows or hides.
        foreach (var badge in new[] { "_presentNum", "_newsNum", "_missionNum" }) Set(page, badge, Part<Text>(Part<Image>(page.transform, badge + "Badge").transform, "Num"));
        Set(page, "_notifyProto", Prefab(page, "NoticeProto", typeof(Button), typeof(Text)));
        Set(page, "_notifyParent", Obj(page.transform, "Notices"));
        Set(page, "_pageToggle", Prefab(page, "PageToggleProto"));
        ((GameObject)Get(page, "_pageToggle")).AddComponent<Toggle>();
        Set(page, "_pageParent", Obj(page.transform, "PageToggles"));

        // The banners: a one-row recycling grid of HomeBannerItem cells in a paging scroll view.
        var item = PagingView<HomeBannerItem>(page, "Banners", new Vector2(600, 240), page.OnValueChange);
        Set(item, "_homePage", page);
        Set(item, "_img", item.GetComponent<Image>());
        Set(item, "_submit", Part<Button>(item.transform, "Button"));
    }

    /// <summary>The loading page's tips (blank art: one of the tutorial's, two others), paged with their indicators.</summary>
    static void Wire(LoadingPage page)
    {
        Sprite Tip(string name) { var tip = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); tip.name = name; return tip; }
        Set(page, "_tutorialTips", new List<Sprite> { Tip("tutorial_tip") });
        Set(page, "_tips", new List<Sprite> { Tip("tip_1"), Tip("tip_2") });
        Paging(page);
        var tip = PagingView<TipsItem>(page, "Tips", new Vector2(600, 800), page.OnValueChange);
        Set(tip, "loadingPage", page);
        Set(tip, "tipsImg", tip.GetComponent<Image>());
    }

    /// <summary>The Live2D character's two renderings (master and shadow), each drawn into a RawImage.</summary>
    static void Wire(L2DCrossFade fade)
    {
        fade.uGUIRawMaster = Part<RawImage>(fade.transform, "RawMaster").gameObject;
        fade.uGUIRawShadow = Part<RawImage>(fade.transform, "RawShadow").gameObject;
        Set(fade, "resMasterMat", new[] { new Material((Shader)null) { name = "Normal" }, new Material((Shader)null) { name = "OldTv" } });
    }

    /// <summary>The news list: NotificationItem rows, each with its own parts.</summary>
    static void Wire(NotificationDialog dialog)
    {
        Set(dialog, "_scroll", List(dialog, "News", "Content", "Row", out NotificationItem row, count: 6));
        Set(row, "_parent", dialog);
        Set(row, "_bg", row.gameObject.AddComponent<Image>());
        Parts(row, "_new", "_arrow", "_text", "_dateTIme", "_submit");
    }

    /// <summary>The click catcher laid over the Live2D character.</summary>
    /// <summary>The Live2D drawer's click sender, and the shop's three lines (two greetings, then leaving).</summary>
    static void Wire(L2DDraw draw)
    {
        Set(draw, "clickSender", Part<uGUIClickSender>(draw.transform, "ClickSender"));
        Set(draw, "shopVoices", new[] { "Shop_Hello", "Shop_Welcome", "Shop_Bye" });
    }

    /// <summary>The titles list: rows of two title buttons; the before/after tabs and the sort tabs.</summary>
    static void Wire(TitleDialog dialog)
    {
        Set(dialog, "_scroll", List(dialog, "Titles", "Content", "Row", out TitleItems row, count: 6));
        Set(row, "_children", new[] { Group(row.transform, "Left", typeof(Button), typeof(Text)), Group(row.transform, "Right", typeof(Button), typeof(Text)) });
        foreach (var tabs in new[] { "_titleTab", "_sortTab" }) Tabs(dialog, tabs, 2, tabs, null);
    }

    static void Wire(LevelRewardPage page)
    {
        Set(page, "_scroll", List(page, "Rewards", "Content", "Row", out LevelRewardItem row, count: 6));
        Parts(row, "_title", "_reward", "_rewardItem");
    }

    /// <summary>The web view prefab the menu pages open a page in.</summary>
    static GameObject WebViewProto(Component page) => Prefab(page, "WebViewProto", typeof(UniWebView));
    static void Wire(MenuTopPage page) => Set(page, "_webviewProto", WebViewProto(page));
    static void Wire(MenuOtherPage page) => Set(page, "_webviewProto", WebViewProto(page));

    /// <summary>The chapters' download buttons: a "download all" button and one a chapter, each a button with its label.</summary>
    static void Wire(MenuSoundDLPage page)
    {
        Set(page, "_parent", Part<VerticalLayoutGroup>(page.transform, "Buttons").gameObject);
        Set(page, "_downloadAllProto", Prefab(page, "DownloadAllProto", typeof(Button), typeof(Text)));
        Set(page, "_downloadEachProto", Prefab(page, "DownloadEachProto", typeof(Button), typeof(Text)));
    }

    /// <summary>The volume sliders run from 0 to 10 (ten times the volume); each toggle is an on and an off button.</summary>
    static void Wire(MenuSettingPage page)
    {
        Parts(page, "_se", "_bgm", "_navi", "_voice");
        foreach (var field in new[] { "_se", "_bgm", "_navi", "_voice" }) ((Slider)Get(page, field)).maxValue = 10;
        Parts(page, "_turnEnd", "_cutin", "_legend", "_emote");
        foreach (var field in new[] { "_turnEnd", "_cutin", "_legend", "_emote" }) Parts((Component)Get(page, field), "_on", "_off");
    }

    /// <summary>The Live2D loading test scene: FSMAssetLoad beside the FSM that starts its Load, pointed at the asset host's partner model.</summary>
    static void RegisterLive2DLoadScene() => EngineHost.RegisterScene("Live2DLoad", () =>
    {
        var load = Add<FSMAssetLoad>();
        load.gameObject.AddComponent<PlayMakerFSM>();
        load.Server = "http://dev.asset.revolve.example/";
        load.targetCharaName = "live2d/partner_001";
    });
}
