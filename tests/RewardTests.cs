/*
 * Boots a server, reaches Home and checks the present box and the mission page against the
 * server's player record. Journey.Presents and Journey.Missions are read again after each action,
 * returning the listed items with their models. Server fields (GrantedCards, Currencies, Counts)
 * confirm what was credited. Player.Until waits on the client's gem count because receipt
 * completes only after the server answers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The present box and the missions, from the Home page's buttons.
[Collection("engine")]
public class RewardTests
{
    [Fact]
    public void PresentsAreReceivedOneThenAllAndCredited()
    {
        using var server = StartTests.Boot();
        var home = Journey.ReachHome(server, _ => { });
        var player = server.Players.Values.Single();
        Assert.Equal("3", ((UnityEngine.UI.Text)Scenes.Get(home, "_presentNum")).text);
        Player.Tap(home, "_present");
        var box = Player.Wait<PresentBoxPage>();
        // Only the present with item type 2 is received here, and it grants card 7.
        var card = Journey.Presents(_ => { }).Single(p => p.Model.ItemType == 2);
        Player.Tap(card.Item, "_receive");
        Player.Wait<PresentBoxPage>();
        Assert.Equal(new[] { 7 }, player.GrantedCards);
        // Two of the three presents remain: the gem ones that Receive All takes next.
        Assert.Equal(2, Journey.Presents(_ => { }).Length);

        Player.Tap(box, "_allReceive");
        // The two remaining presents together give 400 gems in currency 11.
        Player.Until(() => Journey.Gems() == 400, "the gems of all presents");
        Assert.Equal(400, player.Currencies[11]);
        Assert.Empty(Journey.Presents(_ => { }));
        Journey.TapTab(box, "_tab", 1);
        // Tab 1 lists the three received presents, none with a receive button.
        Assert.Equal(3, Journey.Presents(_ => { }).Count(p => !Journey.Visible(p.Item, "_receive")));
    }

    [Fact]
    public void MissionsShowTheirStatesAndOnlyACompleteOneIsReceived()
    {
        using var server = StartTests.Boot();
        var home = Journey.ReachHome(server, _ => { });
        var player = server.Players.Values.Single();
        // Three draws complete the first normal mission before the page opens.
        player.Counts["draw"] = 3;
        Player.Tap(home, "_mission");
        var page = Player.Wait<MissionPage>();
        var normal = Journey.Missions(_ => { });
        Assert.Equal(new[] { MissionState.Completed, MissionState.Need_Release }, normal.Select(m => (MissionState)m.Model.State));
        Assert.Equal(new[] { true, false }, normal.Select(m => Journey.Visible(m.Item, "_receive")));
        Player.Tap(normal[0].Item, "_receive");
        Player.Until(() => Journey.Gems() == 50, "the mission's reward");
        Assert.Equal(MissionState.Received, (MissionState)normal[0].Model.State);

        Journey.TapTab(page, "_tab", 1);
        Assert.Equal("今日のプレゼント", Journey.Missions(_ => { }).Single().Model.Name);
        Journey.TapTab(page, "_tab", 2);
        var campaign = Journey.Missions(_ => { }).Single();
        Assert.Equal(MissionState.Need_Start, (MissionState)campaign.Model.State);
        // Receive is started directly because the campaign mission shows no button. The server
        // refuses, and neither the gems nor the state change.
        page.StartCoroutine(page.Receive(campaign.Model));
        var refused = Player.Wait<SingleDialog>();
        Assert.Contains("The mission is not complete.", Journey.DialogText(refused));
        Assert.Equal((50, MissionState.Need_Start), (player.Currencies[11], (MissionState)campaign.Model.State));
    }
}
