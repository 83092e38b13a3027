/*
 * Runs story quests from the Home page through the Adventure scene, checking quest states,
 * experience and the progress calls in the engine log. A quest without a battle is read and then
 * marked cleared. A partner quest starts a battle and then its ending. A lost main-story battle
 * leaves its quest open. Journey.ReadScenario reads each scenario to its end before the test goes
 * on.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The main and partner stories: the quest list, the voice check, the Adventure scene and the story's progress.
[Collection("engine")]
public class StoryTests
{
    [Fact]
    public void AStoryWithNoBattleIsReadAndClearedThenOnlyWatched()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        var list = Journey.MainStoryList(_ => { });
        var quests = UserDataRepository.Instance.displayingStoryQuests;
        // Titles shown in the list must match the quest master names, in display order.
        Assert.Equal(quests.Select(q => q.GetQuestMaster().Name),
            quests.Select((q, i) => ((UnityEngine.UI.Text)Scenes.Get(Journey.Item<StoryItem>(list, i), "_titleText")).text));
        Player.Tap(Journey.Item<StoryItem>(list, 0), "_button");
        // Accepting this dialog leads to the ADV_01 sound file checked below.
        Player.Tap(Player.Wait<DoubleDialog>(), "_submit");
        Player.Tap(Player.Wait<SingleDialog>(), "_cancel");
        Assert.True(File.Exists(Path.Combine(EngineHost.PersistentDataPath, "Sound", "ADV_01.acb")));
        Journey.ReadScenario(_ => { });
        Player.Wait<HomePage>();
        var player = server.Players.Values.Single();
        // After reading, quest 4 has state 2 and the player has 10 experience from the clear.
        Assert.Equal((2, 10), (player.QuestStates[4], player.Exp));

        list = Journey.MainStoryList(_ => { });
        Assert.Equal(2, UserDataRepository.Instance.displayingStoryQuests[0].State);
        // _advOnly replays the cleared story: no experience is added and no second progress call
        // is made.
        Player.Tap(Journey.Item<StoryItem>(list, 0), "_advOnly");
        Journey.ReadScenario(_ => { });
        Player.Wait<HomePage>();
        Assert.Equal(10, player.Exp);
        // Only the first read posted story progress.
        Assert.Single(EngineHost.Logs, l => l.Contains("story/progress/"));
    }

    [Fact]
    public void APartnerStorysBattleIsWonWithALevelUpThenItsEndIsRead()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        var list = Journey.PartnerStoryList(_ => { });
        Player.Tap(Journey.Item<StoryItem>(list, 0), "_button");
        Player.Tap(Player.Wait<StoryDialog>(), "_battleStart");
        Journey.ReadScenario(_ => { });
        var battle = server.Battles.Values.Single();
        // Type 22 for the partner story's battle, where the main story's battle below has 21.
        Assert.Equal((22, "Battle"), (battle.Type, EngineHost.ActiveScene));

        var player = server.Players.Values.Single();
        // 90 experience plus the win's 20 reaches the 110 checked below and brings the level-up
        // page.
        player.Exp = 90;
        Journey.WinAgainstPassiveCpu(_ => { });
        Journey.BattleUntil(() => Player.Find<BattleResultLevelupPage>() != null, "the level-up");
        Player.Tap(Player.Wait<BattleResultLevelupPage>(), "_next");
        Player.Tap(Player.Wait<BattleResultStoryPage>(), "_next");
        Journey.ReadScenario(_ => { });
        Player.Wait<HomePage>();
        // Partner quest 1 is cleared with state 2, the battle is won, and 50 gems are credited.
        Assert.Equal((2, 110, 1, 50), (player.PartnerQuestStates[1], player.Exp, battle.Victory, player.Currencies[11]));
    }

    [Fact]
    public void AStoryBattleLostGoesHomeAndLeavesTheQuestOpen()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        var list = Journey.MainStoryList(_ => { });
        Player.Tap(Journey.Item<StoryItem>(list, 1), "_button");
        Player.Tap(Player.Wait<StoryDialog>(), "_battleStart");
        // Declining this dialog still goes on to the scenario.
        Player.Tap(Player.Wait<DoubleDialog>(), "_cancel");
        Journey.ReadScenario(_ => { });
        Journey.MyTurn(_ => { });
        Assert.Equal(21, server.Battles.Values.Single().Type);
        Journey.GiveUp();
        Journey.BattleUntil(() => EngineHost.ActiveScene == "Home", "Home");
        Player.Wait<HomePage>();
        var player = server.Players.Values.Single();
        // Quest 3 has no state entry, so GetValueOrDefault gives 0, and no experience was gained.
        Assert.Equal((0, 0), (player.QuestStates.GetValueOrDefault(3), player.Exp));
        // A story/progress call with 2/2 is logged even though the battle was lost.
        Assert.Contains(EngineHost.Logs, l => l.Contains("story/progress/2/2"));
    }
}
