using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

// The home hub (HomePage after HomeInit): the home summary, banners, notices, badges, and the header and footer.
[Collection("engine")]
public class HomeTests
{
    readonly ITestOutputHelper output;
    public HomeTests(ITestOutputHelper output) { this.output = output; }

    static string Text(Component owner, string field) => ((Text)Scenes.Get(owner, field)).text;

    [Fact]
    public void HomeHubShowsBadgesAndNoticesAndOpensItsPages()
    {
        using var server = StartTests.Boot();
        try {
        var home = Journey.HomeAtStep10(server, output.WriteLine);
        var player = server.Players.Values.Single();
        Assert.Equal(new[] { "gacha", "shop", "http://game.example/webview/event/", "multi" }, home.model.Select(b => b.Link));

        // The footer and header open their pages; Home again reloads the summary.
        var footer = Player.Find<FooterParts>();
        Player.Tap(footer, "_card"); Player.Wait<CardTopPage>();
        Player.Tap(footer, "_pack"); Player.Wait<GachaTopPage>();
        Player.Tap(footer, "_shop"); Player.Wait<ShopTopPage>();
        Player.Tap(footer, "_menu"); Player.Wait<MenuTopPage>();
        Player.Tap(Player.Find<HeaderParts>(), "_openGem"); Player.Wait<ShopTopPage>();
        Player.Tap(Player.Find<HeaderParts>(), "_profile"); Player.Wait<ProfilePage>();
        (player.UnopenPresents, player.NewMissions, player.RewardMissions, player.FriendCall) = (2, new() { 7 }, new() { 8, 9 }, 1);
        Player.Tap(footer, "_home");
        Player.Wait<HomePage>();
        Assert.Equal(("2", "3"), (Text(home, "_presentNum"), Text(home, "_missionNum")));
        } finally {
            foreach (var l in EngineHost.Logs) output.WriteLine(l.Length > 300 ? l.Substring(0, 300) : l);
        }
    }
}
