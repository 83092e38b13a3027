using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start: Title, terms, login, name entry, master data, the tutorial's story and battle, then the routes by tutorial step.
[Collection("engine")]
public class StartTests
{
    /// <summary>
    /// The folder name carries the process id, so separate test processes never share saved data,
    /// while tests in one process reuse the same folder.
    /// </summary>
    public static GameServerStandIn.GameServer Boot() =>
        Program.Boot(Path.Combine(Path.GetTempPath(), "card-battle-tests-" + System.Environment.ProcessId));

    [Fact]
    public void NewPlayerIsNamedPlaysTheTutorialAndLaterLogsInByTheStoredUuid()
    {
        using var server = Boot();
        Journey.NewPlayer("アオイ", _ => { });
        var player = server.Players.Values.Single();
        Assert.Equal(("アオイ", 1), (player.Name, player.Tutorial));
        Assert.Equal(1, PlayerPrefs.GetInt("prefix_playerprefs_agreement", 0));
        Assert.True(File.Exists(Path.Combine(EngineHost.PersistentDataPath, "Master", "Versions")));

        var said = new System.Collections.Generic.List<string>();
        Journey.Tutorial(said.Add);
        Assert.Contains("Loading page shown, tip: tutorial_tip", said); // the tutorial's tip comes first
        Assert.DoesNotContain(EngineHost.Exceptions, e => e.StackTrace.Contains(nameof(AssetBundleManager)));
        // The tutorial battle is type 24 and is won (Victory 1), and it leaves quest 1 in state 2.
        Assert.Equal((24, 1, 2), (server.Battles.Values.Single().Type, server.Battles.Values.Single().Victory, player.QuestStates[1]));
        Assert.Single(server.Players);
        Assert.Equal(player.Uuid, UserDataRepository.Instance.auth.Uuid);
        Assert.Equal(5, player.Tutorial);
        Assert.True(File.Exists(Path.Combine(EngineHost.PersistentDataPath, "Sound", "BGM.acb")));

        // With the sound list out of reach, loading shows the download error and returns to the title.
        var closed = new GameServerStandIn.GameServer();
        closed.Start();
        closed.Stop(); // its loopback port now refuses
        var proxy = System.Net.Http.HttpClient.DefaultProxy;
        // Only requests for soundlist.json go to the refused address; every other request keeps
        // the previous proxy, so just the sound list fails.
        System.Net.Http.HttpClient.DefaultProxy = new SoundListProxy { Rest = proxy, Refused = new System.Uri(closed.Url) };
        EngineHost.LoadScene("Title");
        var title = Player.Wait<TitlePage>();
        Player.Tap(title, "_panel");
        var error = Player.Wait<SingleDialog>();
        Assert.Equal("ダウンロードに失敗しました。", Journey.DialogText(error));
        // The default proxy is restored before the dialog is closed, so that requests after this
        // test step go out normally.
        System.Net.Http.HttpClient.DefaultProxy = proxy;
        Player.Tap(error, "_cancel");
        // A different TitlePage instance shows that the Title scene was loaded again rather than
        // the old page being kept.
        Assert.NotSame(title, Player.Wait<TitlePage>());

        var session = player.SessionId;
        // The restart logs in with the stored uuid: the server keeps one player and issues a new
        // session id, which the client then sends in the X-Session-Id header.
        Journey.Restart(_ => { });
        Assert.Single(server.Players);
        Assert.NotEqual(session, player.SessionId);
        Assert.Equal(player.SessionId, ObservableClient.headers["X-Session-Id"]);
    }

    [Fact]
    public void TheNameEntryRefusesAnEmptyNameDropsCharactersOutsideItsRuleAndCutsALongOne()
    {
        using var server = Boot();
        Player.Tap(Player.Wait<TitlePage>(), "_panel");
        Player.Tap(Player.Wait<AgreementWebViewDialog>(), "_submit");
        var input = Player.Wait<InputDialog>();
        Player.Type(input, "_input", "");
        Player.Tap(input, "_submit");
        // After 60 frames the same dialog is still open and the player's tutorial step stays 0, so
        // an empty name was never sent.
        EngineHost.RunFrames(60);
        Assert.Same(input, Player.Find<InputDialog>());
        Assert.Equal(0, server.Players.Values.Single().Tutorial);

        Player.Type(input, "_input", "ハルカ😀");
        // The emoji is removed as it is typed, leaving only the three kana.
        Assert.Equal("ハルカ", ((InputField)Scenes.Get(input, "_input")).text);
        Player.Type(input, "_input", "アイウエオカキクケコ");
        Player.Tap(input, "_submit");
        Player.Until(() => EngineHost.ActiveScene == "Adventure", "the Adventure scene");
        // A ten-character name is stored cut down to its first eight characters.
        Assert.Equal("アイウエオカキク", server.Players.Values.Single().Name);
    }

    class SoundListProxy : System.Net.IWebProxy
    {
        public System.Net.IWebProxy Rest;
        public System.Uri Refused;
        public System.Net.ICredentials Credentials { get; set; }
        /// <summary>
        /// Because IsBypassed returns false, every request asks GetProxy, which sends it either to
        /// the refused address or on to Rest.
        /// </summary>
        public System.Uri GetProxy(System.Uri destination) => destination.AbsolutePath.EndsWith("soundlist.json") ? Refused : Rest.GetProxy(destination);
        public bool IsBypassed(System.Uri host) => false;
    }
}
