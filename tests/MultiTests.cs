/*
 * Tests the multiplayer screens against the test server and a second player, Rival, who joins
 * Photon rooms through its own Peer. Journey.ToHome takes the player's experience, and
 * Journey.ToMultiTop opens the hub. Room tests end through RivalStartsTheBattle, where the rival
 * in the client's room trades Prepare/Ready and Start/SceneChange messages, and the battle is read
 * back from the server once the Battle scene is active. The battle types seen are 11 for rank, 12
 * for room and 13 for friend matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Battle.Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Multiplayer: the hub, the rank match with its rewards, friend and room matches, the replay page, the Photon test screen.
[Collection("engine")]
public class MultiTests
{
    /// <summary>
    /// Discards the journey helpers' progress messages.
    /// </summary>
    static readonly Action<string> Log = _ => { };

    /// <summary>The rival, in my room, asks me to prepare and starts the battle: its Ready answer, the scene change it is
    /// sent and the battle on the server, once the Battle scene is on.</summary>
    static (string ready, string scene, GameServerStandIn.BattleState battle) RivalStartsTheBattle(GameServerStandIn.GameServer server, Rival rival)
    {
        // Prepare comes first; the client's Ready reply carries its player, partner and leader
        // card ids.
        rival.Send("Prepare");
        var ready = rival.Await("Ready");
        // Start carries the sender's own id; the client answers with SceneChange naming the battle
        // it created.
        rival.Send("Start_" + rival.Player.PlayerId);
        var scene = rival.Await("SceneChange");
        Player.Until(() => EngineHost.ActiveScene == "Battle", "the Battle scene");
        // Single assumes one battle on the server, so this helper is called once per test.
        return (ready, scene, server.Battles.Values.Single());
    }

    [Fact]
    public void TheHubOpensFromLevelFiveAndShowsTheEventPeriod()
    {
        using var server = StartTests.Boot();
        // With 600 experience the hub button is disabled and a tap opens nothing; 1000 experience
        // after a relogin enables it.
        var me = Journey.ToHome(server, 600, Log);
        var home = Player.Wait<HomePage>();
        Assert.False(((Button)Scenes.Get(home, "_multi")).enabled);
        Player.Tap(home, "_multi");
        // Sixty frames give the page time to appear if the tap had gone through.
        EngineHost.RunFrames(60);
        Assert.Null(Player.Find<MultiTopPage>());

        me.Exp = 1000;
        // The relogin makes the client fetch the raised experience.
        Journey.Relogin(me, Log);
        var top = Journey.ToMultiTop();
        var span = (Text)Scenes.Get(top, "_span");
        var ev = server.Events[0];
        Assert.Equal($"{ev.Start:M/dd HH:mm} ~ {ev.End:M/dd HH:mm}", span.text);

        Journey.Back();
        // Ending the event a minute ago hides the period and turns the rank entry into a dialog.
        ev.End = DateTime.UtcNow.AddMinutes(-1);
        top = Journey.ToMultiTop();
        // span is the object from the first visit, reused when the hub is shown again.
        Assert.False(span.gameObject.activeSelf);
        Journey.TapMenu(top, "_rank");
        var closed = Player.Wait<SingleDialog>();
        Assert.Equal("開催期間が終了しました。", ((Text)Scenes.Get(closed, "_content")).text);
        Player.Tap(closed, "_cancel");
        Player.Wait<MultiTopPage>();
        Assert.Null(Player.Find<MultiRankMatchPage>());
    }

    [Fact]
    public void RankMatchTimesOutThenMeetsAPeerAndTheMasterCreatesTheBattle()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        Journey.TapMenu(Journey.ToMultiTop(), "_rank");
        var page = Player.Wait<MultiRankMatchPage>();
        Assert.Equal(1, server.Events[0].Id);

        Player.Tap(page, "_start");
        Player.Wait<MultiMatchingDialog>();
        // The first search finds no room and times out, leaving no room behind in PhotonCloud.
        Assert.True(EngineHost.RunUntil(() => Player.Find<MultiTimeoutDialog>() != null, 2000, 0.25f), "the timeout dialog");
        Assert.Empty(PhotonCloud.Rooms);
        // The second search creates a ranked tier-1 room that the rival finds and joins.
        Player.Tap(Player.Wait<MultiTimeoutDialog>(), "_reChallenge");

        var rival = new Rival(server, "ライバル");
        Player.Until(() => rival.Peer.GetRoomList().Any(), "a ranked room");
        var room = rival.Peer.GetRoomList().Single();
        Assert.Equal(("ranked", 1), ((string)room.CustomProperties["match_type"], (int)room.CustomProperties["tier"]));
        Assert.True(rival.Peer.JoinRoom(room.Name));

        var (ready, scene, battle) = RivalStartsTheBattle(server, rival);
        Assert.Equal($"Ready_{me.PlayerId}_{me.PartnerId}_{me.LeaderCardId}", ready);
        Assert.Equal("SceneChange_" + battle.Id, scene);
        Assert.Equal(battle.Id.ToString(), UserDataRepository.Instance.battleId);
        // Type 11 is the rank battle, and the client's schedule carries event 1.
        Assert.Equal((11, "1"), (battle.Type, UserDataRepository.Instance.multiBattleHomeModel.Schedule[0].EventId.ToString()));
        // The client, as room owner, is First and the rival After.
        Assert.Equal(new[] { me.PlayerId, rival.Player.PlayerId }, new[] { battle.First.UserId.ToString(), battle.After.UserId.ToString() });
        // The room closes once the battle exists, so no one else can join it.
        Assert.False(rival.Peer.Room.IsOpen);
    }

    [Fact]
    public void RankMatchRewardsShowTheRankAndPointTables()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        // 120 points reach the 30 and 100 rewards but not 300, leaving 180 to go (300 − 120).
        me.Record("rank/1").Point = 120;
        Journey.TapMenu(Journey.ToMultiTop(), "_rank");
        Player.Tap(Player.Wait<MultiRankMatchPage>(), "_rewardList");
        var page = Player.Wait<MultiRankMatchRewardPage>();

        var rows = ((GameObject)Scenes.Get(page, "_rewardParent")).GetComponentsInChildren<RankMatchRankRewardItem>();
        // Four rows: two ranking bands followed by two title bands, each showing its first
        // reward's text.
        Assert.Equal(new[] { "ジェム x1000", "ジェム x500", "ジェム x50", "ジェム x300" },
            rows.Select(r => ((List<GameObject>)Scenes.Get(r, "rewardList"))[0].GetComponentInChildren<Text>().text));
        // Ranking 1 alone shows one rank; the band from 2 shows its range.
        Assert.Equal(new[] { false, true }, rows.Take(2).Select(r => ((GameObject)Scenes.Get(r, "_rankObject")).activeSelf));
        // Each title band shows its own low and high rank: hierarchy 1~2, then 3~4.
        Assert.Equal(new[] { "bronze_1~bronze_2", "silver_1~god" }, rows.Skip(2).Select(r =>
            ((Image)Scenes.Get(r, "_rankImgBottom")).sprite.texture.name + "~" + ((Image)Scenes.Get(r, "_rankImgTop")).sprite.texture.name));

        var tabs = (List<UI_Tab>)Scenes.Get(Scenes.Get(page, "_tab"), "_list");
        // The second tab switches to the point rewards, and one Step lets its scroll build the
        // items.
        tabs[1].button.onClick.Invoke();
        EngineHost.Step();
        var items = ((InfiniteScrollEx)Scenes.Get(page, "_scrollPointReward")).GetComponentsInChildren<RankMatchPointRewardItem>();
        Assert.Equal(new[] { ("30pt以上で獲得", true), ("100pt以上で獲得", true), ("300pt以上で獲得", false) },
            items.Select(i => (((Text)Scenes.Get(i, "_pointText")).text, ((GameObject)Scenes.Get(i, "_getIcon")).activeSelf)));
        Assert.Equal("180pt", ((Text)Scenes.Get(page, "_nextPoint")).text);
    }

    [Fact]
    public void ReplayPageOpensAndGoesBack()
    {
        using var server = StartTests.Boot();
        Journey.ToHome(server, 1000, Log);
        Journey.TapMenu(Journey.ToMultiTop(), "_replay");
        Player.Wait<MultiReplayPage>();
        Journey.Back();
        Player.Wait<MultiTopPage>();
        Assert.Null(Player.Find<MultiReplayPage>());
    }

    [Fact]
    public void FriendMatchCallsTheFriendIntoTheirRoomAndCreatesTheBattle()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        var rival = new Rival(server, "ライバル");
        // Mutual follows make the rival appear in the friend list.
        me.Follows.Add(rival.Player.PlayerId);
        rival.Player.Follows.Add(me.PlayerId);
        Journey.TapMenu(Journey.ToMultiTop(), "_friend");
        Player.Wait<MultiRoomPage>();
        var friend = Player.Find<MultiFriendItem>();
        Assert.Equal("ライバル", ((Text)Scenes.Get(friend, "_name")).text);

        Player.Tap(friend, "_submit");
        Player.Wait<MultiMatchingDialog>();
        // The call is recorded on the rival's server record and is gone once the battle starts.
        Assert.Contains(me.PlayerId, rival.Player.FriendCalls);
        // The friend room is named by the caller's id, then the callee's id.
        var key = $"friend_{me.PlayerId}_{rival.Player.PlayerId}";
        Player.Until(() => rival.Peer.GetRoomList().Any(r => r.Name == key), "the friend room " + key);
        Assert.True(rival.Peer.JoinRoom(key));

        var (_, scene, battle) = RivalStartsTheBattle(server, rival);
        Assert.Equal(("SceneChange_" + battle.Id, battle.Id.ToString(), 13), (scene, UserDataRepository.Instance.battleId, battle.Type));
        Assert.Empty(rival.Player.FriendCalls);
    }

    [Fact]
    public void RoomMatchSharesTheCodeHostsTheRoomAndCreatesTheBattle()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        Journey.TapMenu(Journey.ToMultiTop(), "_room");
        var page = Player.Wait<MultiRoomPage>();
        // The typed code is what the copy and both share buttons carry, and what names the room.
        Player.Type(page, "_roomId", "4321");
        Player.Tap(page, "_copy");
        Player.Tap(page, "_line");
        Player.Tap(page, "_twitter");
        Assert.Equal("4321", UniClipboard.GetText());
        // One share URL per service, each containing the code.
        Assert.Equal(2, EngineHost.OpenedUrls.Count(u => (u.StartsWith("http://line.me/") || u.StartsWith("http://twitter.com/share")) && u.Contains("4321")));
        Player.Tap(page, "_start");
        Player.Wait<MultiMatchingDialog>();
        var rival = new Rival(server, "ライバル");
        // Joining is retried until the client has created room 4321.
        Player.Until(() => rival.Peer.JoinRoom("4321"), "the room 4321");

        var (_, scene, battle) = RivalStartsTheBattle(server, rival);
        Assert.Equal(("SceneChange_" + battle.Id, battle.Id.ToString(), 12), (scene, UserDataRepository.Instance.battleId, battle.Type));
        Assert.Equal(new[] { me.PlayerId, rival.Player.PlayerId }, new[] { battle.First.UserId.ToString(), battle.After.UserId.ToString() });
    }

    [Fact]
    public void RankMatchJoinsAWaitingRoomOnlyWithinItsTierRangeAndShowsTheOpponent()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        var rival = new Rival(server, "ライバル");
        // The rival waits in a ranked room at tier 2, which the client's tier-1 search is expected
        // to reach.
        rival.Peer.CreateRoom("waiting", new RoomOptions { MaxPlayers = 2, CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { "match_type", "ranked" }, { "tier", 2 } },
            CustomRoomPropertiesForLobby = new[] { "match_type", "tier" } });
        Journey.TapMenu(Journey.ToMultiTop(), "_rank");
        Player.Tap(Player.Wait<MultiRankMatchPage>(), "_start");
        var matching = Player.Wait<MultiMatchingDialog>();

        // The client first enters a room of its own and has moved into "waiting" by the time the
        // rival hears Prepare.
        Player.Until(() => PhotonNetwork.room != null, "a room");
        Assert.NotEqual("waiting", PhotonNetwork.room.Name);
        rival.Await("Prepare");
        Assert.Equal("waiting", PhotonNetwork.room.Name);
        // Here the rival answers as the joiner; its Ready ids fill the opponent panel.
        rival.Send($"Ready_{rival.Player.PlayerId}_{rival.Player.PartnerId}_{rival.Player.LeaderCardId}");
        Player.Until(() => ((GameObject)Scenes.Get(matching, "_enemyInfo")).activeSelf, "the opponent shown");
        // The client, now sending Start, puts its own id in it.
        Assert.Equal("Start_" + me.PlayerId, rival.Await("Start"));

        // With the rival as master, the test creates the battle itself and sends SceneChange; the
        // client keeps that id and the rival as its enemy.
        var battle = server.CreateBattle(rival.Player, 11, me.PlayerId, me.Name, me);
        rival.Send("SceneChange_" + battle.Id);
        Player.Until(() => EngineHost.ActiveScene == "Battle", "the Battle scene");
        Assert.Equal((battle.Id.ToString(), rival.Player.PlayerId), (UserDataRepository.Instance.battleId, UserDataRepository.Instance.battleEnemyPid));
    }

    [Fact]
    public void PhotonTestScreenButtonsConnectHostAndMessageAndTimeTheTurnEnd()
    {
        using var server = StartTests.Boot();
        EngineHost.LoadScene("PhotonTest");
        // Steps before and after each click, so the GUI buttons exist and the click's effect has
        // run; nth picks among buttons that share a label.
        void Tap(string button, int nth = 0) { EngineHost.Step(); EngineHost.TapGuiButton(button, nth); EngineHost.Step(); }
        bool Logged(string text) => EngineHost.Logs.Any(l => l.Contains(text));

        Tap("Connect");
        Player.Until(() => PhotonManager.Instance.IsReady(), "Photon ready");
        Tap("Join Test Room"); // hogehoge does not exist yet
        Player.Until(() => Logged("OnPhotonJoinRoomFailed"), "the join to fail");
        Assert.Null(PhotonNetwork.room);
        Tap("Create Ranked Room");
        Player.Until(() => PhotonNetwork.room != null, "the ranked room");
        Assert.Equal(("ranked", 1), ((string)PhotonNetwork.room.CustomProperties["match_type"], (int)PhotonNetwork.room.CustomProperties["tier"]));
        Assert.Contains(PhotonNetwork.room, PhotonCloud.Rooms);
        // Leaving returns to the lobby before the friend room is created.
        PhotonNetwork.LeaveRoom();
        Player.Until(() => PhotonNetwork.room == null && PhotonManager.Instance.IsReady(), "back in the lobby");
        Tap("Create Friend Room");
        var rival = new Rival(server, "ライバル");
        // The friend room is named hogehoge, and the rival retries until it exists.
        Player.Until(() => rival.Peer.JoinRoom("hogehoge"), "the friend room hogehoge");
        Assert.Equal("friend", PhotonNetwork.room.CustomProperties["match_type"]);
        Tap("Send Message Test");
        // Send Message Test sends Prepare, then Ready.
        Assert.Equal("Prepare", rival.Await("Prepare"));
        Assert.StartsWith("Ready_", rival.Await("Ready"));
        Tap("Dump Info");
        Assert.True(Logged("hogehoge") && Logged("is Master ? True"));

        // Button 0 then button 1 ends the turn successfully.
        Tap("CoroutineTest", 0);
        Tap("CoroutineTest", 1);
        Assert.True(Logged("Start Turn End Success"));
        // Button 0 alone fails after three retries, each logged once.
        Tap("CoroutineTest", 0);
        Player.Until(() => Logged("Start Turn End Failed"), "the turn end to fail after its retries");
        Assert.Equal(3, EngineHost.Logs.Count(l => l.Contains("リトライ処理を開始します")));
    }
}
