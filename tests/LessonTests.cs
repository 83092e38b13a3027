using System.Linq;
using UnityEngine;
using Xunit;

// Lessons: the rules, the lesson's tutorial window, its battle (type 23) and its reward.
[Collection("engine")]
public class LessonTests
{
    [Fact]
    public void ALessonIsWonForItsRewardAndOpensTheNext()
    {
        using var server = StartTests.Boot();
        Journey.ReachHome(server, _ => { });
        Journey.StartLesson(_ => { });
        var battle = server.Battles.Values.Single();
        Assert.Equal((23, "1"), (battle.Type, battle.Target));
        Journey.WinAgainstPassiveCpu(_ => { });
        Journey.BattleUntil(() => Player.Find<BattleResultLessonPage>() != null, "the lesson's result");
        Player.Tap(Player.Wait<BattleResultLessonPage>(), "closeButton");
        Player.Wait<HomePage>();
        var player = server.Players.Values.Single();
        Assert.Equal(10, player.Currencies[11]);
        Assert.Equal(new[] { 1 }, player.ClearedLessons);
        Assert.Equal(new[] { 2 }, UserDataRepository.Instance.lessonResult.News);
    }
}
