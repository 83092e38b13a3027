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
        try {
        Journey.AtHome(server, _ => { });
        var list = Journey.MainStoryList(System.Console.WriteLine);
        Player.Tap(Journey.Item<StoryItem>(list, 0), "_button");
        Player.Tap(Player.Wait<DoubleDialog>(), "_submit");
        Player.Tap(Player.Wait<SingleDialog>(), "_cancel");
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(EngineHost.PersistentDataPath, "Sound", "ADV_01.acb")));
        Journey.ReadScenario(System.Console.WriteLine);
        Player.Wait<HomePage>();
        var player = server.Players.Values.Single();
        Assert.Equal((2, 10), (player.QuestStates[4], player.Exp));
        } finally { foreach (var e in EngineHost.Exceptions) System.Console.WriteLine("EXC " + e); foreach (var l in EngineHost.Logs.TakeLast(25)) System.Console.WriteLine("LOG " + l.Substring(0, System.Math.Min(300, l.Length))); }
    }
}
