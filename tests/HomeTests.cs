using System;
using System.IO;
using System.Linq;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The home hub (HomePage after HomeInit) and the news (NotificationDialog and Home's popup rules).
[Collection("engine")]
public class HomeTests
{
    /// <summary>
    /// Reads the text of a Text component held in a private field of owner.
    /// </summary>
    static string Text(Component owner, string field) => ((Text)Scenes.Get(owner, field)).text;

    [Fact]
    public void HomeShowsItsSummaryAndPartnerAndOpensThePagesOfItsButtons()
    {
        using var server = StartTests.Boot();
        var home = Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        var model = UnityEngine.Object.FindObjectOfType<Live2D.Cubism.Core.CubismModel>();
        // The partner model shown is the moc3 file under the server's asset root, byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(server.AssetRoot, "Character/live2d/partner_001.moc3")), model.MocBytes);
        Assert.Equal(new[] { "gacha", "shop", "http://game.example/webview/event/", "multi" }, home.model.Select(b => b.Link));

        var footer = Player.Find<FooterParts>();
        var header = Player.Find<HeaderParts>();
        // Each footer and header button opens its page, and waiting for each page confirms the
        // route before the next tap.
        Player.Tap(footer, "_card"); Player.Wait<CardTopPage>();
        Player.Tap(footer, "_pack"); Player.Wait<GachaTopPage>();
        Player.Tap(footer, "_menu"); Player.Wait<MenuTopPage>();
        Player.Tap(header, "_openGem"); Player.Wait<ShopTopPage>();
        Player.Tap(header, "_profile"); Player.Wait<ProfilePage>();

        // Home again reads a new summary: the badges, and the notices of a new mission and of a friend's call.
        var player = server.Players.Values.Single();
        player.FriendCalls.Add("100000099");
        // This mission is added to the server's masters after Home has loaded, so its notice can
        // only come from the next visit.
        server.Masters["missions"].Add(new Newtonsoft.Json.Linq.JObject { ["id"] = 5, ["type"] = 3, ["name"] = "イベント", ["content"] = "カードを1枚引こう",
            ["img_path"] = "", ["count"] = "draw", ["clear_number"] = 1, ["item_type"] = 11, ["item_id"] = 0, ["num"] = 10, ["item_img_path"] = "", ["end_datetime"] = "2099/12/31 23:59:59" });
        Player.Tap(footer, "_home");
        Player.Wait<HomePage>();
        Assert.Equal(("3", "4"), (Text(home, "_presentNum"), Text(home, "_missionNum")));
        var notices = (GameObject)Scenes.Get(home, "_notifyParent");
        Text call = null;
        // The battle notice is waited for, not read at once, and its text is looked up in the
        // localization table by key.
        Player.Until(() => (call = notices.GetComponentsInChildren<Text>().FirstOrDefault(t => t.text == LangaugeManager.Instance.LocalizeText("Home_NotifyButtleText"))) != null, "the friend call's notice");
        // includeInactive is true here, so the mission notice is found even while it is hidden.
        Assert.Contains(notices.GetComponentsInChildren<Text>(true), t => t.text == LangaugeManager.Instance.LocalizeText("Home_NotifyMissionText"));
        // The notice's button is found through the text's parent and clicked by invoking onClick
        // directly.
        call.transform.parent.GetComponentInChildren<Button>().onClick.Invoke();
        // Answering the call puts the client into a friend match.
        Player.Until(() => UserDataRepository.Instance.isFriendMatch, "the friend match room");
    }

    [Fact]
    public void BannersRouteByTheirLink()
    {
        using var server = StartTests.Boot();
        Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        // Single finds the one banner whose Link matches, read from its private bannerModel field.
        HomeBannerItem Banner(string link) => UnityEngine.Object.FindObjectsOfType<HomeBannerItem>().Single(b => ((UserBannerModel)Scenes.Get(b, "bannerModel")).Link == link);
        Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Load Error")); // the banners' images come out of their bundles

        Player.Tap(Banner("http://game.example/webview/event/"), "_submit");
        // A web link is passed out as a URL to open, not routed inside the app.
        Assert.Contains("http://game.example/webview/event/", EngineHost.OpenedUrls);
        Player.Tap(Banner("gacha"), "_submit");
        // A gacha banner asks the gacha content page for product 1.
        Player.Until(() => UserDataRepository.Instance.displayingGacha?.ProductId == 1, "the gacha content page asked for the banner's gacha");

        // Shop: the age check first, then the shop content, which asks for the shops of that birthday.
        Journey.TitleToHome(_ => { });
        Journey.CloseNewsPopup();
        Player.Tap(Banner("shop"), "_submit");
        Player.Tap(Player.Wait<AgeVerificationDialog>(), "_submit");
        Player.Tap(Player.Wait<AgeVerificationConfirmDialog>(), "_submit");
        // The dialogs submit the first of January of the current year, kept as yyyyMMdd text.
        var birthday = DateTime.Now.Year + "0101";
        Assert.Equal(birthday, PlayerPrefs.GetString("prefix_playerprefs_birthday"));
        // The shop request carries that birthday in its path.
        Player.Until(() => EngineHost.Logs.Any(l => l.Contains("/shops/" + birthday)), "the shop content page");
    }

    [Fact]
    public void NewsComesFromTheNewsHostAndOpensByItsRules()
    {
        using var server = StartTests.Boot();
        var home = Journey.HomeAtStep10(server, _ => { });
        // LastNewsList is set once the news has been checked, and the steps below rely on that
        // check.
        Player.Until(() => PlayerPrefs.HasKey("LastNewsList"), "the news check");
        EngineHost.Step();
        // The first visit after 4 a.m. opens the news by itself and keeps the time.
        var afterFour = DateTime.Now.Hour >= 4;
        // The test holds at any hour: before 4 a.m. the news stays shut and OpenNewsTime stays
        // unset.
        Assert.Equal(afterFour, Player.Find<NotificationDialog>() != null);
        Assert.Equal(afterFour, PlayerPrefs.GetInt("OpenNewsTime", 0) > 0);
        Journey.CloseNewsPopup();
        // Two articles are unread at first.
        Assert.Equal("2", Text(home, "_newsNum"));

        // The news button: the list; an article opens in the web view and counts as read.
        Player.Tap(home, "_notice");
        var news = Player.Wait<NotificationDialog>();
        var row = UnityEngine.Object.FindObjectsOfType<NotificationItem>().Single(r => Text(r, "_text") == "メンテナンスのお知らせ");
        Player.Tap(row, "_submit");
        Player.Wait<WebViewDialog>();
        // The article's body is written to index.html under persistent data, and the web view
        // opens that file.
        Assert.Equal(UniWebViewHelper.PersistentDataURLForPath("index.html"), Player.Find<UniWebView>().Url);
        Assert.Contains("<p>メンテナンスを行います。</p>", File.ReadAllText(Path.Combine(EngineHost.PersistentDataPath, "index.html")));
        Player.Find<UniWebView>().Close();
        Player.Tap(Player.Wait<NotificationDialog>(), "_cancel");
        // Reading one article lowers the badge from 2 to 1.
        Player.Until(() => Text(home, "_newsNum") == "1", "the news badge");

        // A changed list opens the news by itself, whatever the hour.
        server.News.Add(GameServer.Article(3, "イベント開催", "<p>イベントを開催します。</p>"));
        Player.Tap(Player.Find<FooterParts>(), "_menu");
        Player.Wait<MenuTopPage>();
        // Going to Menu and back re-enters Home, which checks the news again.
        Player.Tap(Player.Find<FooterParts>(), "_home");
        Player.Wait<NotificationDialog>();
        // LastNewsList now holds ids 1 to 3, while OpenNewsID holds only id 1, matching the single
        // article opened above.
        Assert.Equal("{\"IdList\":[1,2,3]}", PlayerPrefs.GetString("LastNewsList"));
        Assert.Equal("{\"IdList\":[1]}", PlayerPrefs.GetString("OpenNewsID"));
    }
}
