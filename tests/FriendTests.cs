using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Friends: the follower list, following back and unfollowing, and the search by player id.
[Collection("engine")]
public class FriendTests
{
    /// <summary>
    /// Single throws unless exactly one active row shows the name, so the names of the added
    /// players must differ.
    /// </summary>
    static FriendItem Row(string name) => Object.FindObjectsOfType<FriendItem>()
        .Single(i => i.gameObject.activeInHierarchy && ((Text)Scenes.Get(i, "_name")).text == name);

    static string StatusShown(FriendItem item)
    {
        var status = (UI_SpriteSwitch)Scenes.Get(item, "_statusImageList");
        // The sprite's name stands for the status, and a hidden switch reads as "none".
        return status.gameObject.activeSelf ? status.GetComponent<Image>().sprite.name : "none";
    }

    static void Confirm(FriendItem item)
    {
        Player.Tap(item, "_submit");
        Player.Tap(Player.Wait<FriendFollowDialog>(), "_submit");
        // The thirty frames let the follow request finish before the next check.
        EngineHost.RunFrames(30);
    }

    [Fact]
    public void FollowersAreFollowedBackOrDroppedAndAPlayerIsFoundById()
    {
        using var server = StartTests.Boot();
        var me = Journey.ToHome(server, 1000, _ => { });
        var fan = server.AddPlayer("ファン", 1000);
        var mutual = server.AddPlayer("あいぼう", 1000);
        var stranger = server.AddPlayer("たびびと", 0);
        fan.Follows.Add(me.PlayerId);
        mutual.Follows.Add(me.PlayerId);
        me.Follows.Add(mutual.PlayerId);

        Player.Tap(Player.Wait<HomePage>(), "_friend");
        var top = Player.Wait<FriendTopPage>();
        Journey.TapMenu(top, "_follower");
        Player.Wait<FriendListPage>();
        // Sprite "2" marks a player who follows me but is not followed back, and "3" a follow both
        // ways.
        Assert.Equal(("2", "3"), (StatusShown(Row("ファン")), StatusShown(Row("あいぼう"))));
        Confirm(Row("ファン"));
        Confirm(Row("あいぼう"));
        Assert.Equal(("3", "2"), (StatusShown(Row("ファン")), StatusShown(Row("あいぼう"))));
        // Each confirm toggles a follow. Follows began as {mutual}; fan was added and mutual
        // dropped, leaving {fan}.
        Assert.Equal(new[] { fan.PlayerId }, me.Follows);

        Journey.Back();
        Journey.TapMenu(Player.Wait<FriendTopPage>(), "_search");
        var search = Player.Wait<FriendSearchDialog>();
        Player.Type(search, "_input", "999999999");
        Player.Tap(search, "_submit");
        search = Player.Wait<FriendSearchDialog>();
        // An id that matches no player leaves the search dialog open and raises no error dialog.
        Assert.Null(Player.Find<SingleDialog>());
        Player.Type(search, "_input", stranger.PlayerId);
        Player.Tap(search, "_submit");
        Player.Until(() => Player.Find<FriendItem>() != null, "the player found");
        Assert.Equal(("none", "ID:" + stranger.PlayerId), (StatusShown(Row("たびびと")), ((Text)Scenes.Get(Row("たびびと"), "_playerId")).text));
        Confirm(Row("たびびと"));
        Assert.Contains(stranger.PlayerId, me.Follows);
        // Following the found player turns the status to "1".
        Assert.Equal("1", StatusShown(Row("たびびと")));
        Player.Tap(Player.Wait<FriendSearchDialog>(), "_cancel");
        Player.Wait<FriendTopPage>();
    }
}
