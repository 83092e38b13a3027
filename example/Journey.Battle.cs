using System;
using System.Linq;
using Battle;
using Battle.Input;
using UniRx;
using UnityEngine;

/// <summary>
/// Battles, played as taps. A tap on the board is what the engine's pointer and hit test hand to ObservableInput:
/// a click on the object under the finger. The movies' animators are played to their last state, as their clips would.
/// </summary>
public static partial class Journey
{
    /// <summary>Home → Solo → AI battle at normal difficulty, until the player's first turn can be played.</summary>
    public static void StartAiBattle(Action<string> log)
    {
        Player.Tap(Player.Wait<HomePage>(), "_solo");
        Player.Tap((UI_ButtonWithHelp)Scenes.Get(Player.Wait<SoloTopPage>(), "_aiBattle"), "_button");
        Player.Tap(Player.Wait<SoloAiBattlePage>(), "_normal");
        MyTurn(log);
    }

    /// <summary>Home → Solo → Lessons: the first lesson's rules, then its battle, past the lesson's tutorial window.</summary>
    public static void StartLesson(Action<string> log)
    {
        Player.Tap(Player.Wait<HomePage>(), "_solo");
        Player.Tap((UI_ButtonWithHelp)Scenes.Get(Player.Wait<SoloTopPage>(), "_lesson"), "_button");
        var page = Player.Wait<SoloLessonPage>();
        var item = Item<LessonItem>(page, 0);
        Player.Tap(item, "_info");
        log("Lesson: " + ((UnityEngine.UI.Text)Scenes.Get(Player.Wait<LessonDialog>(), "_content")).text);
        Player.Tap(Player.Find<LessonDialog>(), "_cancel");
        Player.Tap(item, "_go");
        Player.Until(() => EngineHost.ActiveScene == "Battle", "the Battle scene");
        var window = Player.Wait<TutorialWindowPage>();
        Player.Tap(window, "lessonTitleButton");
        for (var left = (int)Scenes.Get(window, "maxPage"); left > 0; left--) Player.Tap(window, "okButton");
        log("Lesson window read: " + Scenes.Get(window, "key"));
    }

    /// <summary>
    /// Home → the debug dialog: debug mode on, the shuffle on if asked, the lives and the player's energy typed in, then
    /// the battle started.
    /// </summary>
    public static void StartDebugBattle(int myLife, int enemyLife, int myEnergy, Action<string> log, bool shuffle = false)
    {
        Player.Tap(Player.Wait<HomePage>(), "_debug");
        var dialog = Player.Wait<DebugDialog>();
        Player.Tap((UI_ToggleTwoButton)Scenes.Get(dialog, "_toggle"), "_off");
        if (shuffle) Player.Tap((UI_ToggleTwoButton)Scenes.Get(Item<DebugContentItem>(dialog, 0, "_scrollEx"), "_toggle"), "_off");
        foreach (var (index, value) in new[] { (1, myLife), (2, enemyLife), (3, myEnergy) })
        {
            var field = (UnityEngine.UI.InputField)Scenes.Get(Item<DebugContentItem>(dialog, index, "_scrollEx"), "_inputField");
            field.text = value.ToString();
            field.onEndEdit.Invoke(field.text);
        }
        Player.Tap(Item<DebugContentItem>(dialog, 5, "_scrollEx"), "_button");
        MyTurn(log);
    }

    /// <summary>Runs frames, playing the movies through, until the player can act on the board.</summary>
    public static void MyTurn(Action<string> log)
    {
        Player.Until(() => EngineHost.ActiveScene.StartsWith("Battle"), "the Battle scene");
        BattleUntil(() => Player.Find<InputController>()?.CanOperate == true, "the player's turn");
        var m = BattleManager.Instance;
        log($"Turn {Current.common.turnNumber}: hp {m.GetHP(true).Value}-{m.GetHP(false).Value}, energy {m.GetEnergy(true).Count}, "
            + $"hand {CardManager.Instance.GetHandCardsCount(true)}, deck {m.GetDeck(true).Count}");
    }

    public static BattleModel Current => (BattleModel)Scenes.Get(BattleManager.Instance, "current");

    static readonly System.Collections.Generic.Dictionary<Animator, int> moviesSeen = new System.Collections.Generic.Dictionary<Animator, int>();

    /// <summary>Runs frames until the condition holds; each movie reaches its last state a second after it starts.</summary>
    public static void BattleUntil(Func<bool> condition, string what) => Player.Until(() =>
    {
        foreach (var movie in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.name.Contains("Movie")))
        {
            if (!moviesSeen.TryGetValue(movie, out var start)) moviesSeen[movie] = start = EngineHost.FrameCount;
            if (EngineHost.FrameCount - start >= 60 && !movie.GetCurrentAnimatorStateInfo(0).IsName("AnimationEnd")) movie.Play("AnimationEnd");
        }
        return condition();
    }, what);

    /// <summary>A tap on a card or a field of the board.</summary>
    public static void TapBoard(Component target)
    {
        var click = (Subject<InputInfo>)Scenes.Get(Player.Find<ObservableInput>(), "clickSubject");
        click.OnNext(new InputInfo(Vector3.zero, new[] { target.gameObject }));
        EngineHost.Step();
    }

    public static FieldController Field(int number) => FieldManager.Instance.GetField(number);

    /// <summary>Picks the hand card (the first tap opens the hand), then the field to place it on.</summary>
    public static void Place(long selectId, int field)
    {
        var card = CardManager.Instance.GetPlayerCard(selectId);
        TapBoard(card);
        TapBoard(card);
        TapBoard(Field(field));
        Settle();
    }

    public static void Attack(int from, int to)
    {
        TapBoard(Field(from));
        TapBoard(Field(to));
        Settle();
    }

    public static void TapButton(string name)
    {
        TapBoard(UnityEngine.Object.FindObjectsOfType<BattleButton>().First(b => b.name == name));
    }

    /// <summary>Waits for the command's reply and its logs to play, and for the dialogs to close.</summary>
    public static void Settle()
    {
        var input = Player.Find<InputController>();
        var logs = Player.Find<BattleLogController>();
        BattleUntil(() => !logs.IsPlaying && (input.CanInput || (bool)Scenes.Get(BattleManager.Instance, "isBattleEnd")), "the battle logs played");
    }

    /// <summary>Yes in the battle's confirm dialog.</summary>
    public static void Confirm()
    {
        Player.Tap(Player.Wait<BattleDoubleDialog>(), "_positive");
        Settle();
    }

    /// <summary>
    /// Wins against a CPU that only ends its turns (3 hp): a unit, then two direct attacks and a second unit, then
    /// two direct attacks.
    /// </summary>
    public static void WinAgainstPassiveCpu(Action<string> log)
    {
        MyTurn(log);
        Place(1001, 101);
        TapButton("btn_turnend");
        MyTurn(log);
        Attack(101, 299);
        Place(1002, 102);
        TapButton("btn_turnend");
        MyTurn(log);
        Attack(101, 299);
        Attack(102, 299);
        log("Won, hp " + BattleManager.Instance.GetHP(false).Value);
    }

    /// <summary>The battle's message dialog: its text, then closed.</summary>
    public static string BattleMessage()
    {
        var dialog = Player.Wait<BattleSingleDialog>();
        var text = ((UnityEngine.UI.Text)Scenes.Get(dialog, "_message")).text;
        Player.Tap(dialog, "_cancel");
        Settle();
        return text;
    }

    /// <summary>Menu → give up → yes; the battle ends and the result chain begins.</summary>
    public static void GiveUp()
    {
        TapButton("btn_menu");
        Player.Tap(Player.Wait<BattleMenuDialog>(), "_giveup");
        Player.Tap(Player.Wait<BattleDoubleDialog>(), "_positive");
    }
}
