using System.Linq;
using UnityEngine;
using Xunit;

// The Home scene's routes by the tutorial step: quest 1, the download, the tutorial window, the Home page.
[Collection("engine")]
public class TutorialTests
{
    [Fact]
    public void HomeRoutesEachTutorialStep()
    {
        using var server = StartTests.Boot();
        Journey.NewPlayer("アオイ", _ => { });
        var player = server.Players.Values.Single();
        var repository = UserDataRepository.Instance;

        // Below 4 (Home reached before the tutorial story ends): quest 1 starts again.
        EngineHost.LoadScene("Home");
        Player.Until(() => EngineHost.ActiveScene == "Adventure" && player.StoryTokens.Count == 2, "quest 1 started again");
        Assert.Equal(new[] { 1, 1 }, player.StoryTokens.Values);
        Assert.Equal((1, 2, 1), (repository.playingQuest.QuestId, repository.token, player.Tutorial));

        // 4, as the tutorial story's end leaves it: the download confirm, then loading in Home, which posts 5.
        repository.common.Tutorial = 4;
        EngineHost.LoadScene("Home");
        Player.Tap(Player.Wait<ConfirmDialog>(), "_submit");
        var window = Player.Wait<TutorialWindowPage>();
        Assert.Equal(("tutorial_002", 5, 5), ((string)Scenes.Get(window, "key"), player.Tutorial, repository.common.Tutorial));

        // The window's last page: on to the next story, which posts 10 and starts quest 2.
        Player.Tap(window, "okButton");
        Player.Tap(window, "nextStoryButton");
        Player.Until(() => EngineHost.ActiveScene == "Adventure", "quest 2 in the Adventure scene");
        Assert.Equal((2, 10), (repository.playingQuest.QuestId, player.Tutorial));
        string read = null;
        Journey.ReadScenario(text => read = text);
        Assert.Equal("Scenario read (4 taps), next scene Battle", read);

        EngineHost.LoadScene("Title");
        Journey.Enter(_ => { });
        Player.Wait<HomePage>();
    }

    [Fact]
    public void TheWindowsBattleRulesOpenTheLessonsWithTheirTeacher()
    {
        using var server = StartTests.Boot();
        Journey.NewPlayer("アオイ", _ => { });
        UserDataRepository.Instance.common.Tutorial = 4;
        EngineHost.LoadScene("Home");
        Player.Tap(Player.Wait<ConfirmDialog>(), "_submit");
        var window = Player.Wait<TutorialWindowPage>();
        Player.Tap(window, "okButton");
        Player.Tap(window, "battleRuleButton");
        Player.Wait<SoloLessonPage>();
        Assert.Equal(("Jun_1", 10), ((string)Scenes.Get(L2DDraw.Instance, "loadedName"), server.Players.Values.Single().Tutorial));
    }
}
