/*
 * Uses the title menu against a booted server to move an account to a second device by takeover
 * code, redeem serial codes and clear the cache. Each test makes a player with Journey.NewPlayer,
 * then reloads Title and acts from there. The takeover test boots a second client with
 * Program.Boot on another data path against the same server object. Server records (the players
 * map, the card collection) and files under the persistent data path confirm each outcome.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The title menu: account takeover (with the Home menu's takeover page), serial codes, cache clear.
[Collection("engine")]
public class TitleMenuTests
{
    [Fact]
    public void TakeoverMovesTheAccountToASecondDevice()
    {
        using var server = StartTests.Boot();
        Journey.NewPlayer("アオイ", _ => { });
        var player = server.Players.Values.Single();
        // Tutorial 10 lets Enter go straight to Home.
        player.Tutorial = 10;
        EngineHost.LoadScene("Title");
        Journey.Enter(_ => { });
        Player.Wait<HomePage>();
        var code = Journey.TakeoverCode(_ => { });
        Assert.Equal(player.TakeoverCode, code);

        // A second device on the same server: the terms accepted (a new player), then the game started again.
        Program.Boot(EngineHost.PersistentDataPath + "-2", server);
        Player.Tap(Player.Wait<TitlePage>(), "_panel");
        Player.Tap(Player.Wait<AgreementWebViewDialog>(), "_submit");
        // The second device stops at the name input, and its uuid is read there, before any player
        // is registered for it.
        Player.Wait<InputDialog>();
        var uuid = PlayerPrefs.GetString("prefix_playerprefs_uuid");
        EngineHost.LoadScene("Title");
        // A wrong code fails first and leaves the account where it was.
        Journey.SendCode("WRONGCODE0", _ => { });
        Assert.Contains("not valid", Journey.CloseResult(_ => { }));
        Journey.BackToTitle(Journey.SendCode(code, _ => { }), _ => { });

        Assert.Equal((uuid, "アオイ"), (UserDataRepository.Instance.auth.Uuid, UserDataRepository.Instance.common.Name));
        // The same player object is now keyed by the second device's uuid, and no second player
        // exists.
        Assert.Same(player, server.Players[uuid]);
        Assert.Single(server.Players);
    }

    [Fact]
    public void SerialCodeGrantsItsCardsOnce()
    {
        using var server = StartTests.Boot();
        // This code grants cards 2 and 5.
        server.SerialCodes["GIFT12345"] = new[] { 2, 5 };
        Journey.NewPlayer("アオイ", _ => { });
        var player = server.Players.Values.Single();
        EngineHost.LoadScene("Title");
        var title = Journey.SendCode("GIFT12345", _ => { });
        Journey.CloseResult(_ => { });
        Journey.BackToTitle(title, _ => { });
        // One of each card after the first redemption.
        Assert.Equal((1, 1), (player.Collection[2], player.Collection[5]));

        Journey.SendCode("GIFT12345", _ => { });
        // Reusing the code is refused, as is a code the server doesn't know.
        Assert.Contains("already been used", Journey.CloseResult(_ => { }));
        Journey.SendCode("NOSUCH999", _ => { });
        Assert.Contains("not valid", Journey.CloseResult(_ => { }));
        // The collection is unchanged by both refusals.
        Assert.Equal((1, 1), (player.Collection[2], player.Collection[5]));
    }

    [Fact]
    public void CacheClearMakesTheNextStartDownloadAgain()
    {
        using var server = StartTests.Boot();
        Journey.NewPlayer("アオイ", _ => { });
        // Tutorial 4 makes Download run and fill the data folders.
        server.Players.Values.Single().Tutorial = 4;
        EngineHost.LoadScene("Title");
        Journey.Download(_ => { });
        var data = EngineHost.PersistentDataPath;
        // A cache entry and a birthday are planted so that the clear can be seen removing them.
        Directory.CreateDirectory(Path.Combine(data, "HTTPCache"));
        File.WriteAllText(Path.Combine(data, "HTTPCache", "entry"), "cached");
        PlayerPrefs.SetString("prefix_playerprefs_birthday", "20000101");
        // The download set Patch.
        Assert.NotEmpty(PlayerPrefs.GetString("Patch"));

        EngineHost.LoadScene("Title");
        Player.Tap(Player.Wait<TitlePage>(), "_menu");
        Player.Tap(Player.Wait<TopMenuDialog>(), "_cacheclear");
        Player.Tap(Player.Wait<TopCacheClearDialog>(), "_submit");
        Journey.CloseResult(_ => { });
        Player.Wait<TopMenuDialog>();
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "HTTPCache")));
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "Sound")));
        Assert.Empty(Directory.GetFiles(Path.Combine(data, "Master")));
        // AssetBundle is removed whole, while the other folders remain but are emptied.
        Assert.False(Directory.Exists(Path.Combine(data, "AssetBundle")));
        Assert.Equal(("", ""), (PlayerPrefs.GetString("Patch"), PlayerPrefs.GetString("prefix_playerprefs_birthday")));

        Player.Tap(Player.Find<TopMenuDialog>(), "_cancel");
        Journey.Enter(_ => { });
        // Entering again downloads the sound and master files afresh.
        Assert.True(File.Exists(Path.Combine(data, "Sound", "BGM.acb")));
        Assert.True(File.Exists(Path.Combine(data, "Master", "Versions")));
    }
}
