using System;
using System.Linq;
using Battle.Network;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Multiplayer: the hub, the rank match with its rewards, friend and room matches, the replay page, the Photon test screen.
[Collection("engine")]
public class MultiTests
{
    static readonly Action<string> Log = _ => { };

    [Fact]
    public void TheHubOpensFromLevelFiveAndShowsTheEventPeriod()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 600, Log);
        var home = Player.Wait<HomePage>();
        Assert.False(((Button)Scenes.Get(home, "_multi")).enabled);
        Player.Tap(home, "_multi");
        EngineHost.RunFrames(60);
        Assert.Null(Player.Find<MultiTopPage>());

        me.Exp = 1000;
        Journey.Relogin(me, Log);
        var top = Journey.ToMultiTop();
        var span = (Text)Scenes.Get(top, "_span");
        var ev = server.Events[0];
        Assert.Equal($"{ev.Start:M/dd HH:mm} ~ {ev.End:M/dd HH:mm}", span.text);

        Journey.Back();
        ev.End = DateTime.UtcNow.AddMinutes(-1);
        top = Journey.ToMultiTop();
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
        Assert.True(EngineHost.RunUntil(() => Player.Find<MultiTimeoutDialog>() != null, 2000, 0.25f), "the timeout dialog");
        Assert.Empty(PhotonCloud.Rooms);
        Player.Tap(Player.Wait<MultiTimeoutDialog>(), "_reChallenge");

        var rival = new Rival(server, "ライバル");
        Player.Until(() => rival.Peer.GetRoomList().Any(), "a ranked room");
        var room = rival.Peer.GetRoomList().Single();
        Assert.Equal(("ranked", 1), ((string)room.CustomProperties["match_type"], (int)room.CustomProperties["tier"]));
        Assert.True(rival.Peer.JoinRoom(room.Name));
        rival.Send("Prepare");
        Assert.Equal($"Ready_{me.PlayerId}_{me.PartnerId}_{me.LeaderCardId}", rival.Await("Ready"));
        rival.Send("Start_" + rival.Player.PlayerId);

        var scene = rival.Await("SceneChange");
        Player.Until(() => EngineHost.ActiveScene == "Battle", "the Battle scene");
        var battle = server.Battles.Values.Single();
        Assert.Equal("SceneChange_" + battle.Id, scene);
        Assert.Equal(battle.Id, UserDataRepository.Instance.battleId);
        Assert.Equal((11, 1), (battle.Type, battle.EventId));
        Assert.Equal(new[] { me.PlayerId, rival.Player.PlayerId }, battle.PlayerIds);
        Assert.False(rival.Peer.Room.IsOpen);
    }

    [Fact]
    public void RankMatchRewardsShowTheRankAndPointTables()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        me.Record("rank/1").Point = 120;
        Journey.TapMenu(Journey.ToMultiTop(), "_rank");
        Player.Tap(Player.Wait<MultiRankMatchPage>(), "_rewardList");
        var page = Player.Wait<MultiRankMatchRewardPage>();

        var rows = ((GameObject)Scenes.Get(page, "_rewardParent")).GetComponentsInChildren<RankMatchRankRewardItem>();
        Assert.Equal(new[] { "ジェム x1000", "ジェム x500", "ジェム x50", "ジェム x300" },
            rows.Select(r => ((System.Collections.Generic.List<GameObject>)Scenes.Get(r, "rewardList"))[0].GetComponentInChildren<Text>().text));

        var tabs = (System.Collections.Generic.List<UI_Tab>)Scenes.Get(Scenes.Get(page, "_tab"), "_list");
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
}
