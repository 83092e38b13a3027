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
        Journey.AtHome(server, _ => { });
        var list = Journey.MainStoryList(_ => { });
        Player.Tap(Journey.Item<StoryItem>(list, 0), "_button");
        Player.Tap(Player.Wait<DoubleDialog>(), "_submit");
        Player.Tap(Player.Wait<SingleDialog>(), "_cancel");
        Assert.True(File.Exists(Path.Combine(EngineHost.PersistentDataPath, "Sound", "ADV_01.acb")));
        Journey.ReadScenario(_ => { });
        Player.Wait<HomePage>();
        var player = server.Players.Values.Single();
        Assert.Equal((2, 10), (player.QuestStates[4], player.Exp));

        list = Journey.MainStoryList(_ => { });
        Assert.Equal(2, UserDataRepository.Instance.displayingStoryQuests[0].State);
        Player.Tap(Journey.Item<StoryItem>(list, 0), "_advOnly");
        Journey.ReadScenario(_ => { });
        Player.Wait<HomePage>();
        Assert.Equal(10, player.Exp);
        Assert.Single(EngineHost.Logs, l => l.Contains("story/progress/"));
    }

    [Fact]
    public void APartnerStorysBattleIsWonThenItsEndIsRead()
    {
        using var server = StartTests.Boot();
        Journey.AtHome(server, _ => { });
        var list = Journey.PartnerStoryList(_ => { });
        Player.Tap(Journey.Item<StoryItem>(list, 0), "_button");
        Player.Tap(Player.Wait<StoryDialog>(), "_battleStart");
        Journey.ReadScenario(_ => { });
        var battle = server.Battles.Values.Single();
        Assert.Equal((22, "Battle"), (battle.Type, EngineHost.ActiveScene));

        Journey.WinAgainstPassiveCpu(_ => { });
        Journey.BattleUntil(() => Player.Find<BattleResultStoryPage>() != null, "the story's result");
        Player.Tap(Player.Wait<BattleResultStoryPage>(), "_next");
        Journey.ReadScenario(_ => { });
        Player.Wait<HomePage>();
        var player = server.Players.Values.Single();
        Assert.Equal((2, 20, 1), (player.PartnerQuestStates[1], player.Exp, battle.Victory));
    }
}
