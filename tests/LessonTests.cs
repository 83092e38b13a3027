/*
 * Drives a player home, starts a lesson, beats a passive CPU, closes the lesson result and then
 * checks the server, the client and the lesson list. The server must hold exactly one battle, of
 * type 23 aimed at lesson "1". Afterwards currency 11 holds 10, lesson 1 is cleared, lesson 2 is
 * flagged as new, and the list rows report their titles, reward counts and frame visibility.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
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
        // Single fails unless the lesson created exactly one battle on the server.
        var battle = server.Battles.Values.Single();
        Assert.Equal((23, "1"), (battle.Type, battle.Target));
        Journey.WinAgainstPassiveCpu(_ => { });
        Journey.BattleUntil(() => Player.Find<BattleResultLessonPage>() != null, "the lesson's result");
        Player.Tap(Player.Wait<BattleResultLessonPage>(), "closeButton");
        Player.Wait<HomePage>();
        var player = server.Players.Values.Single();
        // 10 is the reward count the first row shows below, credited to currency 11.
        Assert.Equal(10, player.Currencies[11]);
        Assert.Equal(new[] { 1 }, player.ClearedLessons);
        Assert.Equal(new[] { 2 }, UserDataRepository.Instance.lessonResult.News);

        // The lessons again: each row shows its own lesson, the cleared one without its reward's frame.
        Player.Tap(Player.Wait<HomePage>(), "_solo");
        Player.Tap((UI_ButtonWithHelp)Scenes.Get(Player.Wait<SoloTopPage>(), "_lesson"), "_button");
        var page = Player.Wait<SoloLessonPage>();
        Assert.Equal(new[] { ("カードを出そう", "10", false), ("トリガーを使おう", "20", true) }, Enumerable.Range(0, 2).Select(i => Journey.Item<LessonItem>(page, i))
            .Select(r => (((Text)Scenes.Get(r, "_title")).text, ((Text)Scenes.Get(r, "_rewardNum")).text, ((GameObject)Scenes.Get(r, "_itemBG")).activeSelf)));
    }
}
