/*
 * Drives a booted server and the game client through rank matches that the rival gives up, then
 * steps through each result page in turn and checks its text against the server's records. Each
 * test starts its own server with StartTests.Boot and disposes of it at the end. Journey helpers
 * move the client, while Player.Wait, Find and Until block until a page or condition appears.
 * Server values set before the match decide which pages and texts the chain shows: points, event
 * reward counts and master rows.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The results of an online battle: the rank-match result chain, from the battle's end to Home.
[Collection("engine")]
public class ResultTests
{
    /// <summary>
    /// Discards the Journey helpers' progress messages and is passed wherever a log callback is
    /// asked for.
    /// </summary>
    static readonly Action<string> Log = _ => { };

    [Fact]
    public void ARankMatchWonOnTheRivalsGiveUpShowsTheResultsThenFollowsTheRivalAndGoesHome()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        // 280 points before the win. The 30-point gain below brings this to the 310 checked at the
        // end.
        me.Record("rank/1").Point = 280;
        // Three start rewards on the first event. Receiving one in this chain leaves the 2 that
        // the campaign page shows.
        server.Events[0].StartRewards = 3;
        var rival = Journey.RankMatch(server, Log);
        var battle = server.Battles.Values.Single();
        Journey.MyTurn(Log);

        // The rival lets its turn's time run out: my client asks the server to end the rival's turn.
        Journey.TapButton("btn_turnend");
        // The timer is found once while the battle scene is up, and the predicates below read it.
        var timer = Player.Find<Battle.BattleTimer>();
        Journey.BattleUntil(() => timer.InCount && !timer.IsSelfTurn, "the rival's timer");
        // Waiting on the countdown lets the rival's time run out without the rival sending
        // anything, so the turn comes back to me.
        Journey.BattleUntil(() => timer.RemainingTime < 20, "the rival's time running down");
        Journey.MyTurn(Log);
        // Turn 3 and mine again: my first turn, the rival's timed-out turn, then this one.
        Assert.Equal((3, me.PlayerId), (battle.Turn, battle.TurnUser.ToString()));
        Assert.Contains(EngineHost.Logs, l => l.Contains("command=try_timeout"));

        // The rival gives up through the battle command call. A null errors field means the server
        // accepted it.
        Assert.Null(rival.Call($"battle/{battle.Id}?command=give_up")["errors"]);
        rival.Send("TurnEndPing"); // as the rival's client does after each command
        Assert.Equal("対戦相手がギブアップしました。", Journey.BattleMessage());
        Journey.BattleUntil(() => Player.Find<BattleResultRankmatchPage>() != null, "the rank-match result");
        // Scenes.Get reads the page's resultUI field, and the texts below are read from that
        // object.
        var ui = (BattleResultRankmatchUI)Scenes.Get(Player.Wait<BattleResultRankmatchPage>(), "resultUI");
        // 30 points gained (280 to 310) and the rank-match reward of 100 gems.
        Assert.Equal(("30pt", "ジェム　×100"), (ui.rankmatchPt.text, ui.rewardName.text));
        Journey.Next<BattleResultRankmatchPage>();
        // Silver 1 now: the next reward band above is named.
        var rankup = (BattleResultRankupUI)Scenes.Get(Player.Wait<BattleResultRankupPage>(), "resultUI");
        Assert.Equal("<color=#FF2DE8>GOD 到達</color>で\n報酬がさらにアップします！", rankup.rewardupText.text);
        Journey.Next<BattleResultRankupPage>();
        // Back on the rank-match page after the rank-up page, a second Next leaves it for the
        // level-up page.
        Journey.Next<BattleResultRankmatchPage>();
        Journey.BattleUntil(() => Player.Find<BattleResultLevelupPage>() != null, "the level-up");
        Assert.Equal("ジェム　×150", ((Text)Scenes.Get(Player.Wait<BattleResultLevelupPage>(), "rewardText")).text);
        Journey.Next<BattleResultLevelupPage>();
        // The page between level-up and campaign is passed without checks.
        Journey.Next<BattleResultMustiPage>();
        var campaign = (BattleResultCampaignUI)Scenes.Get(Player.Wait<BattleResultCampaignPage>(), "resultUI");
        Assert.Equal("残り　<color=#FFFF00>2回</color>", campaign.receiveNum.text);
        Journey.Next<BattleResultCampaignPage>();
        var follow = Player.Wait<BattleResultFollowFriendPage>();
        Assert.Equal("ライバル", ((Text)Scenes.Get(Player.Find<FriendItem>(), "_name")).text);
        // Following the rival from this page ends the chain and loads Home.
        Player.Tap(follow, "_follow");
        Player.Until(() => EngineHost.ActiveScene == "Home", "Home");
        Player.Wait<HomePage>();

        var rec = me.Record("rank/1");
        // Server records once Home is reached: one win, no loss, 310 points, 1100 experience, and
        // currency 11 after every reward granted on the way.
        Assert.Equal((1, 0, 310, 1100, 260), (rec.Win, rec.Lose, rec.Point, me.Exp, me.Currencies[11]));
        Assert.Equal((3, me.PlayerId, true), (battle.Victory, battle.Winner.ToString(), battle.Closed));
        Assert.Contains(rival.Player.PlayerId, me.Follows);

        // The profile counts the match: one battle, won, in 3 turns.
        Player.Tap(Player.Find<HeaderParts>(), "_profile");
        var profile = Player.Wait<ProfilePage>();
        Assert.Equal(new[] { "1", "1", "1", "3" }, new[] { "_totalBattles", "_totalVictories", "_maxContests", "_minTurn" }.Select(f => ((Text)Scenes.Get(profile, f)).text));
    }

    [Fact]
    public void AWinIntoGodShowsThePlaceToKeepAndTheDaysPlayReward()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, Log);
        me.Record("rank/1").Point = 990;
        server.AddPlayer("トップ", 1000).Record("rank/1").Point = 1100;
        // PlayRewards is set here instead of StartRewards. The campaign page then shows its 10-gem
        // reward with 2 left.
        server.Events[0].PlayRewards = 3;
        var rival = Journey.RankMatch(server, Log);
        Journey.MyTurn(Log);
        // The rival gives up on my first turn, so no timeout is needed.
        Assert.Null(rival.Call($"battle/{server.Battles.Values.Single().Id}?command=give_up")["errors"]);
        rival.Send("TurnEndPing");
        // The message is awaited but not checked here.
        Journey.BattleMessage();
        Journey.BattleUntil(() => Player.Find<BattleResultRankmatchPage>() != null, "the rank-match result");
        Journey.Next<BattleResultRankmatchPage>();
        // GOD in second place: the first place is the band above.
        var rankup = (BattleResultRankupUI)Scenes.Get(Player.Wait<BattleResultRankupPage>(), "resultUI");
        Assert.Equal("<color=#FF2DE8>1位キープ</color>で\n報酬がさらにアップします！", rankup.rewardupText.text);
        Journey.Next<BattleResultRankupPage>();
        Journey.Next<BattleResultRankmatchPage>();
        Journey.BattleUntil(() => Player.Find<BattleResultLevelupPage>() != null, "the level-up");
        Journey.Next<BattleResultLevelupPage>();
        Journey.Next<BattleResultMustiPage>();
        var campaign = (BattleResultCampaignUI)Scenes.Get(Player.Wait<BattleResultCampaignPage>(), "resultUI");
        Assert.Equal(("ジェム　×10", "残り　<color=#FFFF00>2回</color>"), (campaign.rewardText.text, campaign.receiveNum.text));
    }

    [Fact]
    public void TwoPointRewardsWithoutARankChangeAreShownOneByOne()
    {
        using var server = StartTests.Boot();
        Journey.ToHome(server, 1000, Log);
        // AddFirst puts a 10-gem reward at 20 points ahead of the master's existing rows, so the
        // win crosses two point rewards.
        server.Masters["master_rankmatch_point_reward"].AddFirst(new Newtonsoft.Json.Linq.JObject
            { ["event_id"] = 1, ["point"] = 20, ["item_type"] = 11, ["item_id"] = 0, ["num"] = 10, ["text"] = "ジェム" });
        var rival = Journey.RankMatch(server, Log);
        Journey.MyTurn(Log);
        Assert.Null(rival.Call($"battle/{server.Battles.Values.Single().Id}?command=give_up")["errors"]);
        rival.Send("TurnEndPing");
        Journey.BattleMessage();
        Journey.BattleUntil(() => Player.Find<BattleResultRankmatchPage>() != null, "the rank-match result");
        var ui = (BattleResultRankmatchUI)Scenes.Get(Player.Wait<BattleResultRankmatchPage>(), "resultUI");
        Assert.Equal("ジェム　×10", ui.rewardName.text);
        Journey.Next<BattleResultRankmatchPage>();
        // The same ui object now shows the second reward, so Next stepped through the rewards on
        // one page instead of opening another.
        Assert.Equal("ジェム　×20", ui.rewardName.text);
        // Bronze 1 still: Next goes on without the rank-up page.
        Journey.Next<BattleResultRankmatchPage>();
        Journey.BattleUntil(() => Player.Find<BattleResultLevelupPage>() != null, "the level-up");
    }
}
