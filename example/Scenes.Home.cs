using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Home scene's hub, news, profile, level, menu and Live2D objects, set up as the scene file holds them.
/// </summary>
public static partial class Scenes
{
    /// <summary>Builders for the objects below (a scene file's children, prefabs and lists).</summary>
    static class HomeParts
    {
        /// <summary>A child object named <paramref name="name"/> under <paramref name="parent"/>, holding a T.</summary>
        public static T Part<T>(Component parent, string name) where T : Component => (T)Part(parent, name, typeof(T));

        public static Component Part(Component parent, string name, System.Type type)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go.GetComponent(type) ?? go.AddComponent(type);
        }

        /// <summary>Each named field gets its own child holding the field's type, as a prefab's parts (so each clone has its own).</summary>
        public static void Children(Component owner, params string[] fields)
        {
            foreach (var field in fields)
            {
                System.Reflection.FieldInfo info = null;
                for (var type = owner.GetType(); info == null; type = type.BaseType)
                    info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                var isObject = info.FieldType == typeof(GameObject);
                var part = Part(owner, field, isObject ? typeof(RectTransform) : info.FieldType);
                Set(owner, field, isObject ? (object)part.gameObject : part);
            }
        }

        /// <summary>A vertical recycling list (InfiniteScrollEx) in a ScrollRect, its rows cloned from the template row T.</summary>
        public static InfiniteScrollEx List<T>(Component owner, string name, out T row) where T : Component
        {
            var list = Part<InfiniteScrollEx>(Part<ScrollRect>(owner, name), "Content");
            list.direction = InfiniteScroll.Direction.Vertical;
            list.instantateItemCount = 6;
            list.GetComponent<ItemControllerLimitedEx>().max = 0; // no rows until the code refreshes the list
            row = Part<T>(list, "Row");
            list.itemBase = (RectTransform)row.transform;
            return list;
        }

        /// <summary>A child holding the given parts, each on its own child object.</summary>
        public static GameObject Group(Component parent, string name, params System.Type[] parts)
        {
            var go = Part<RectTransform>(parent, name).gameObject;
            foreach (var type in parts) Part(go.transform, type.Name, type);
            return go;
        }

        /// <summary>A prefab the code clones: kept under an inactive holder, so that it is out of the scene while its clones come out active.</summary>
        public static GameObject Prefab(Component owner, string name, params System.Type[] parts)
        {
            var holder = owner.transform.Find("Prefabs") ?? Part<RectTransform>(owner, "Prefabs").transform;
            holder.gameObject.SetActive(false);
            return Group(holder, name, parts);
        }
    }

    static void Wire(HomePage page)
    {
        // Each badge's number sits inside the badge, which the page shows or hides.
        foreach (var badge in new[] { "_presentNum", "_newsNum", "_missionNum" }) Set(page, badge, HomeParts.Part<Text>(HomeParts.Part<Image>(page, badge + "Badge"), "Num"));
        Set(page, "_notifyProto", HomeParts.Prefab(page, "NoticeProto", typeof(Button), typeof(Text)));
        Set(page, "_notifyParent", HomeParts.Part<RectTransform>(page, "Notices").gameObject);
        Set(page, "_pageToggle", HomeParts.Prefab(page, "PageToggleProto"));
        ((GameObject)Get(page, "_pageToggle")).AddComponent<Toggle>();
        Set(page, "_pageParent", HomeParts.Part<RectTransform>(page, "PageToggles").gameObject);

        // The banners: a one-row recycling grid of HomeBannerItem cells in a paging scroll view.
        var view = HomeParts.Part<PagingView>(page, "Banners");
        var scroll = HomeParts.Part<ScrollRect>(view, "Scroll");
        ((RectTransform)scroll.transform).sizeDelta = new Vector2(600, 240);
        scroll.horizontal = true;
        scroll.vertical = false;
        var grid = HomeParts.Part<GridLayoutGroupEx>(scroll, "Content");
        var layout = grid.GetComponent<GridLayoutGroup>() ?? grid.gameObject.AddComponent<GridLayoutGroup>();
        layout.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        layout.constraintCount = 1;
        layout.cellSize = new Vector2(600, 240);
        scroll.content = (RectTransform)grid.transform;
        grid.layoutGroup = layout;
        grid.scrollRect = scroll;
        var cell = HomeParts.Part<LayoutElementEx>(view, "BannerCell");
        cell.panel = HomeParts.Part<Image>(cell, "Panel").gameObject;
        var item = cell.gameObject.AddComponent<HomeBannerItem>();
        Set(item, "_homePage", page);
        Set(item, "_img", cell.panel.GetComponent<Image>());
        Set(item, "_submit", HomeParts.Part<Button>(cell.panel.GetComponent<Image>(), "Button"));
        cell.onRefresh.AddPersistentListener(item.OnRefreshElement);
        cell.gameObject.SetActive(false);
        grid.container = cell;
        var paging = scroll.gameObject.AddComponent<ScrollRectPaging>();
        paging.scrollRect = scroll;
        paging.layoutGroupEx = grid;
        paging.mode = ScrollRectPaging.Mode.Repeat;
        paging.onPageChanged.AddPersistentListener(page.OnValueChange);
        view.layoutGroupPage = grid;
        view.scrollRectPaging = paging;
        Set(page, "_pagingView", view);
    }

    /// <summary>The Live2D character's two renderings (master and shadow), each drawn into a RawImage.</summary>
    static void Wire(L2DCrossFade fade)
    {
        fade.uGUIRawMaster = HomeParts.Part<RawImage>(fade, "RawMaster").gameObject;
        fade.uGUIRawShadow = HomeParts.Part<RawImage>(fade, "RawShadow").gameObject;
        Set(fade, "resMasterMat", new[] { new Material((Shader)null) { name = "Normal" }, new Material((Shader)null) { name = "OldTv" } });
    }

    /// <summary>The news list: NotificationItem rows, each with its own parts.</summary>
    static void Wire(NotificationDialog dialog)
    {
        Set(dialog, "_scroll", HomeParts.List(dialog, "News", out NotificationItem row));
        Set(row, "_parent", dialog);
        Set(row, "_bg", row.gameObject.AddComponent<Image>());
        HomeParts.Children(row, "_new", "_arrow", "_text", "_dateTIme", "_submit");
    }

    /// <summary>The click catcher laid over the Live2D character.</summary>
    /// <summary>The Live2D drawer's click sender, and the shop's three lines (two greetings, then leaving).</summary>
    static void Wire(L2DDraw draw)
    {
        Set(draw, "clickSender", HomeParts.Part<uGUIClickSender>(draw, "ClickSender"));
        Set(draw, "shopVoices", new[] { "Shop_Hello", "Shop_Welcome", "Shop_Bye" });
    }

    /// <summary>The titles list: rows of two title buttons; the before/after tabs and the sort tabs.</summary>
    static void Wire(TitleDialog dialog)
    {
        Set(dialog, "_scroll", HomeParts.List(dialog, "Titles", out TitleItems row));
        Set(row, "_children", new[] { HomeParts.Group(row, "Left", typeof(Button), typeof(Text)), HomeParts.Group(row, "Right", typeof(Button), typeof(Text)) });
        foreach (var tabs in new[] { "_titleTab", "_sortTab" })
        {
            var group = HomeParts.Part<UI_TabGroup>(dialog, tabs);
            var list = new System.Collections.Generic.List<UI_Tab>();
            for (var i = 0; i < 2; i++)
            {
                var tab = HomeParts.Part<UI_Tab>(group, "Tab" + i);
                tab.button = tab.gameObject.AddComponent<Button>();
                tab.button.targetGraphic = tab.gameObject.AddComponent<Image>();
                list.Add(tab);
            }
            Set(group, "_list", list);
            Set(dialog, tabs, group);
        }
    }

    static void Wire(LevelRewardPage page)
    {
        Set(page, "_scroll", HomeParts.List(page, "Rewards", out LevelRewardItem row));
        HomeParts.Children(row, "_title", "_reward", "_rewardItem");
    }

    /// <summary>The web view prefab the menu pages open a page in.</summary>
    static GameObject WebViewProto(Component page) => HomeParts.Prefab(page, "WebViewProto", typeof(UniWebView));
    static void Wire(MenuTopPage page) => Set(page, "_webviewProto", WebViewProto(page));
    static void Wire(MenuOtherPage page) => Set(page, "_webviewProto", WebViewProto(page));

    /// <summary>The chapters' download buttons: a "download all" button and one a chapter, each a button with its label.</summary>
    static void Wire(MenuSoundDLPage page)
    {
        Set(page, "_parent", HomeParts.Part<VerticalLayoutGroup>(page, "Buttons").gameObject);
        Set(page, "_downloadAllProto", HomeParts.Prefab(page, "DownloadAllProto", typeof(Button), typeof(Text)));
        Set(page, "_downloadEachProto", HomeParts.Prefab(page, "DownloadEachProto", typeof(Button), typeof(Text)));
    }

    /// <summary>The volume sliders run from 0 to 10 (ten times the volume); each toggle is an on and an off button.</summary>
    static void Wire(MenuSettingPage page)
    {
        HomeParts.Children(page, "_se", "_bgm", "_navi", "_voice");
        foreach (var field in new[] { "_se", "_bgm", "_navi", "_voice" }) ((Slider)Get(page, field)).maxValue = 10;
        HomeParts.Children(page, "_turnEnd", "_cutin", "_legend", "_emote");
        foreach (var field in new[] { "_turnEnd", "_cutin", "_legend", "_emote" }) HomeParts.Children((Component)Get(page, field), "_on", "_off");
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
