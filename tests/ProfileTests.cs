/*
 * Reaches home, opens the profile from the header and checks its counters, a name change, a title
 * change and the level pages. Each change is checked on the server's player record and in the page
 * text, then again after going home and opening the profile anew. Experience is set directly on
 * the server record before the level pages load.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The profile (ProfilePage, InputDialog, TitleDialog) and the level pages (LevelTopPage, LevelRewardPage).
[Collection("engine")]
public class ProfileTests
{
    /// <summary>
    /// Reads a Text field of the owner by name through Scenes.Get.
    /// </summary>
    static string Text(Component owner, string field) => ((Text)Scenes.Get(owner, field)).text;

    /// <summary>
    /// Finds the one Text in any TitleItems row with that label and clicks the Button under the
    /// same parent; Single fails if the label is missing or repeated.
    /// </summary>
    static void TapTitle(string title) => Object.FindObjectsOfType<TitleItems>().SelectMany(r => r.GetComponentsInChildren<Text>())
        .Single(t => t.text == title).transform.parent.GetComponentInChildren<Button>().onClick.Invoke();

    [Fact]
    public void ProfileShowsTheDetailsAndChangesNameAndTitle()
    {
        using var server = StartTests.Boot();
        Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        var player = server.Players.Values.Single();
        player.QuestStates[1] = 2; // a story cleared and battles played, which the story and battle jobs would count
        player.BattleStats["total_number_of_battles"] = 3;
        Player.Tap(Player.Find<HeaderParts>(), "_profile");
        var profile = Player.Wait<ProfilePage>();
        Assert.Equal(("ID：100000001", "ミナト", "駆け出しの決闘者", "1"), (Text(profile, "_playerId"), Text(profile, "_name"), Text(profile, "_title"), Text(profile, "_level")));
        // _clearStory 1 follows from quest 1 at state 2, and _totalBattles 3 from the battle stat
        // set above.
        Assert.Equal(new[] { "1", "1", "1", "1", "4", "1", "3" }, new[] { "_login", "_continuousLogin", "_clearStory", "_getCard", "_getTitle", "_getPartner", "_totalBattles" }.Select(f => Text(profile, f)));

        Player.Tap(profile, "_changeName");
        var input = Player.Wait<InputDialog>();
        Player.Type(input, "_input", "アオイ");
        Player.Tap(input, "_submit");
        // Polled because the new name reaches both the server and the page only after the request
        // completes.
        Player.Until(() => player.Name == "アオイ" && Text(profile, "_name") == "アオイ", "the new name");

        // A before title on the first tab, an after title on the second.
        Player.Tap(profile, "_changeTitle");
        var titles = Player.Wait<TitleDialog>();
        TapTitle("熱血の");
        var tabs = (UI_TabGroup)Scenes.Get(titles, "_titleTab");
        // Index 1 is the second tab, tapped through its button field.
        Player.Tap(((System.Collections.Generic.List<UI_Tab>)Scenes.Get(tabs, "_list"))[1], "button");
        TapTitle("挑戦者");
        Player.Tap(titles, "_submit");
        // Before title 3 and after title 4 join into the single displayed title.
        Player.Until(() => (player.BeforeTitleId, player.AfterTitleId) == (3, 4) && Text(profile, "_title") == "熱血の挑戦者", "the new title");

        // Both come back from the server on the next load.
        Player.Tap(Player.Find<FooterParts>(), "_home");
        Player.Wait<HomePage>();
        Player.Tap(Player.Find<HeaderParts>(), "_profile");
        profile = Player.Wait<ProfilePage>();
        Assert.Equal(("アオイ", "熱血の挑戦者"), (Text(profile, "_name"), Text(profile, "_title")));
    }

    [Fact]
    public void LevelPagesShowTheExperienceAndTheRewardsAhead()
    {
        using var server = StartTests.Boot();
        Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        server.Players.Values.Single().Exp = 150; // experience won in battles, which stand in here
        Player.Tap(Player.Find<HeaderParts>(), "_profile");
        Player.Tap(Player.Wait<ProfilePage>(), "_levelDetail");
        var level = Player.Wait<LevelTopPage>();
        // 150 experience lies in level 2's range of 100 to 300, giving "150/300" and the slider's
        // bounds.
        Assert.Equal(("2", "150/300", "x50"), (Text(level, "_level"), Text(level, "_levelPg"), Text(level, "_rewardNum")));
        var slider = (Slider)Scenes.Get(level, "_levelSlider");
        Assert.Equal((100f, 300f, 150f), (slider.minValue, slider.maxValue, slider.value));

        Player.Tap(level, "_reward");
        Player.Wait<LevelRewardPage>();
        // Rows are ordered by title text, so the level 3 row comes before the level 6 row.
        var rows = Object.FindObjectsOfType<LevelRewardItem>().OrderBy(r => Text(r, "_title"));
        Assert.Equal(new[] { "Lv.3 到達報酬 ジェムx50", "Lv.4 到達報酬 ジェムx50", "Lv.5 到達報酬 ジェムx100", "Lv.6 到達報酬 ジェムx150" }, rows.Select(r => Text(r, "_title") + " " + Text(r, "_reward")));

        // At the top level no level lies ahead: the page shows the level alone.
        server.Players.Values.Single().Exp = 1100;
        // With 1100 experience, going back shows level 6, the top level.
        Player.Tap(Player.Find<FooterParts>(), "_back");
        Assert.Equal("6", Text(Player.Wait<LevelTopPage>(), "_level"));
    }
}
