/*
 * Builds the battle scene out of components and joins them by setting their serialized fields.
 * BattleScene adds every manager first, then wires each manager's fields to the others. The small
 * helpers below build the repeated parts: status displays, buttons, board fields, the entry effect
 * and the debug toggles. Both registered scenes run the same builder, and "BattleLocal" then adds
 * a reply injecter on top of it.
 */
using System;
using System.Linq;
using Battle;
using Battle.Input;
using UnityEngine;

/// <summary>
/// The Battle scene as its scene file holds it (JOBS.md §1.3): the battle's managers joined to one another, the
/// board's fields, the status displays, the buttons, and the result pages and battle dialogs. Art is left blank.
/// </summary>
public static partial class Scenes
{
    static void RegisterBattleScene()
    {
        // The api this returns is dropped here; only "BattleLocal" uses it.
        EngineHost.RegisterScene("Battle", () => BattleScene());
        // The battle played offline from a battle reply saved as a file: the Battle scene with a BattleResponseInjecter.
        EngineHost.RegisterScene("BattleLocal", () =>
        {
            // The same scene is built first, so the injecter's battleApiProvider can point at the
            // scene's own provider.
            var injecter = Add<BattleResponseInjecter>();
            Set(injecter, "battleApiProvider", BattleScene());
            // The reply file is read from example/BattleLocal.json under Program.Root each time
            // the scene loads, and File.ReadAllText throws if the file is absent.
            Set(injecter, "responseAsset", new TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(Program.Root, "example", "BattleLocal.json"))));
        });
    }

    /// <summary>
    /// Returns the BattleApiProvider so callers such as "BattleLocal" can reach it.
    /// </summary>
    static BattleApiProvider BattleScene()
    {
        Managers(Page.UnSpecified);
        Add<AssetLoader>();
        Add<AssetBundleManager>();
        Add<Battle.Network.PhotonManager>();
        var api = Add<BattleApiProvider>();
        var manager = Add<BattleManager>();
        var logs = Add<BattleLogController>();
        var input = Add<InputController>();
        var command = Add<InputCommand>();
        var dialog = Add<BattleDialog>();
        var timer = Add<BattleTimer>();
        var effect = Add<Effect>();
        // Each number part gets an Animator and is stored in the effect field of the same name.
        foreach (var field in new[] { "damageNumber", "healNumber" })
        {
            var number = Part<DamageNumber>(effect.transform, field);
            number.gameObject.AddComponent<Animator>();
            Set(effect, field, number);
        }
        var fields = Add<FieldManager>();
        Add<BattleResources>();
        // Each label is loaded from Resources and stored in EngineHost.Prefabs under its load
        // path. Target2DScreen is added only when missing, so a loaded object that already carries
        // one never gets a second.
        foreach (var (path, type) in new[] { ("SummonCost", typeof(StatusSummonCost)), ("SummonPower", typeof(StatusSummonPower)) })
        {
            var label = ((Component)Resources.Load(path, type)).gameObject;
            if (label.GetComponent<Target2DScreen>() == null) label.AddComponent<Target2DScreen>();
            EngineHost.Prefabs[path] = label;
        }
        // The CardManager is only given its input controller and is not kept.
        Set(Add<CardManager>(), "inputController", input);

        var observable = Add<ObservableInput>();
        Set(observable, "inputInfoFactory", observable.gameObject.AddComponent<InputInfoFactory>());
        // The turn-end button calls input.OnTurnEnd when clicked and carries a TurnEndButton that
        // holds the api and the input controller.
        var turnEnd = Button("btn_turnend", input.OnTurnEnd);
        var turnEndButton = turnEnd.gameObject.AddComponent<TurnEndButton>();
        Set(turnEndButton, "api", api);
        Set(turnEndButton, "input", input);

        Set(command, "api", api);
        Set(command, "battleLogController", logs);
        Set(timer, "inputController", input);
        Set(dialog, "inputController", input);
        Set(dialog, "battleCardDetailDialog", Add<BattleCardDetailDialog>());
        foreach (var (field, value) in new (string, object)[] { ("inputController", input), ("battleDialog", dialog), ("effect", effect),
            ("turnEndButton", turnEndButton), ("timer", timer) })
            Set(logs, field, value);
        foreach (var (field, value) in new (string, object)[] { ("input", observable), ("battleLogController", logs), ("inputCommand", command),
            ("battleDialog", dialog), ("effect", effect), ("api", api) })
            Set(input, field, value);

        // Several parts are created inline in this list: the cameras, the field selector, the
        // status displays, the partner images and the menu button. The battle manager holds their
        // only references here.
        foreach (var (field, value) in new (string, object)[] { ("battleApiProvider", api), ("battleLogController", logs),
            ("inputController", input), ("inputCommand", command), ("battleDialog", dialog), ("timer", timer),
            ("fieldCamera", Add<FieldCamera>().gameObject.AddComponent<Camera>()), ("battleInEffect", InEffect()), ("uiCamera", Add<Camera>()), ("fieldSelector", Add<FieldSelector>()),
            ("playerHp", Status<StatusHp>(true, effect)), ("enemyHp", Status<StatusHp>(false, effect)),
            ("playerEnergy", Status<StatusEnergy>(true, effect)), ("enemyEnergy", Status<StatusEnergy>(false, effect)),
            ("playerDeck", Status<DeckController>(true, effect)), ("enemyDeck", Status<DeckController>(false, effect)),
            ("playerPartnerImage", Add<SpriteRenderer>().gameObject), ("enemyPartnerImage", Add<SpriteRenderer>().gameObject),
            ("menuButton", Button("btn_menu", dialog.OpenMenuDialog)) })
            Set(manager, field, value);

        // Range(1, 6) yields 1 to 6, giving six board fields per side, such as "playerField1" to
        // "playerField6". Each side also gets one energy field and one target, and all of them
        // share the one InputCommand.
        foreach (var side in new[] { "player", "enemy" })
        {
            Set(fields, side + "Fields", Enumerable.Range(1, 6).Select(i => Field(side + "Field" + i, command)).ToArray());
            Set(fields, side + "EnergyField", Field(side + "EnergyField", command));
            Set(fields, side + "Target", Field(side + "Target", command));
        }

        Pages(false, Page.BattleResultLesson, Page.BattleResultStory, Page.BattleResultLevelup, Page.BattleResultRankmatch,
            Page.BattleResultRankup, Page.BattleResultMulti, Page.BattleResultCampaign, Page.BattleResultFollowFriend,
            Page.TutorialWindow, Page.MenuSetting);
        Dialogs(false, Dialog.Single);
        // GameObject.Find returns null when no object named "DialogUI" exists, and .transform
        // would then throw. The Pages and Dialogs calls above therefore have to come first.
        // "PageUI" below depends on the same order.
        var dialogRoot = GameObject.Find("DialogUI").transform;
        foreach (var type in new[] { typeof(BattleMenuDialog), typeof(BattleDoubleDialog), typeof(BattleSingleDialog), typeof(BattleLogDialog),
            typeof(BattleEnergyDialog), typeof(BattleCardSkillDialog) })
            Child(dialogRoot, type.Name, type);
        // This dialog is placed under the name "BattleCardDetailDialog" rather than its class
        // name, which is the rule for the dialogs in the loop above.
        Child(dialogRoot, "BattleCardDetailDialog", typeof(BattleCurrentCardDetailDialog));
        Set(input, "dialogActiveChecker", dialogRoot.gameObject.AddComponent<ObjectsActiveChecker>());
        Set(input, "pageActiveChecker", GameObject.Find("PageUI").AddComponent<ObjectsActiveChecker>());
        return api;
    }

    /// <summary>The debug dialog's settings list: shuffle, both lives and energies, and the battle start.</summary>
    static void Wire(DebugDialog dialog)
    {
        // Select's index gives the ids 1 to 6 in array order.
        dialog.debug = new[] { ("シャッフル", DebugType.Toggle), ("自分のライフ", DebugType.InputFiled), ("相手のライフ", DebugType.InputFiled),
            ("自分のエナジー", DebugType.InputFiled), ("相手のエナジー", DebugType.InputFiled), ("バトル開始", DebugType.Button) }
            .Select((d, i) => new DebugModel { id = i + 1, DisplayText = d.Item1, Type = d.Item2 }).ToArray();
        Set(dialog, "_toggle", Toggle(dialog.transform));
        // Scroll returns the row template, and the item count is set to 6, one per debug entry.
        var item = Scroll<DebugContentItem>(dialog, "_scrollEx", "_button");
        ((InfiniteScroll)Get(dialog, "_scrollEx")).instantateItemCount = 6;
        Set(item, "_parent", dialog);
        Set(item, "_toggle", Toggle(item.transform));
        ((UnityEngine.UI.InputField)Get(item, "_inputField")).onEndEdit.AddPersistentListener(item.OnValueChanged);
    }

    static UI_ToggleTwoButton Toggle(Transform parent)
    {
        // The toggle is a "_toggle" part under the parent, with "_on" and "_off" parts of its own.
        var toggle = Part<UI_ToggleTwoButton>(parent, "_toggle");
        Parts(toggle, "_on", "_off");
        return toggle;
    }

    static BattleInEffect InEffect()
    {
        var effect = Add<BattleInEffect>();
        foreach (var field in new[] { "inPrefab", "endPrefab" })
        {
            // Each particle prefab is left inactive and stored in the field whose name it shares.
            var prefab = Part<ParticleSystem>(effect.transform, field).gameObject;
            prefab.SetActive(false);
            Set(effect, field, prefab);
        }
        return effect;
    }

    /// <summary>
    /// "self" picks the player's display (true) or the enemy's (false).
    /// </summary>
    static T Status<T>(bool self, Effect effect) where T : Component
    {
        var status = Add<T>();
        Set(status, "isSelf", self);
        // StatusHp gets no effect, while StatusEnergy and DeckController do. DeckController also
        // gets a "deckCard" sprite object.
        if (typeof(T) != typeof(StatusHp)) Set(status, "effect", effect);
        if (status is DeckController) Set(status, "deckCard", Part<SpriteRenderer>(status.transform, "deckCard").gameObject);
        return status;
    }

    static BattleButton Button(string name, UnityEngine.Events.UnityAction onClick)
    {
        // The button is a new root object. Its click listener is added to its onClick UnityEvent
        // at runtime.
        var button = new GameObject(name).AddComponent<BattleButton>();
        ((UnityEngine.Events.UnityEvent)Get(button, "onClick")).AddListener(onClick);
        return button;
    }

    static FieldController Field(string name, InputCommand command)
    {
        // Each field carries a UserTriggerLock child whose own BattleButton toggles the lock, a
        // summon effect with an Animator, and a summon-sickness lock.
        var field = new GameObject(name).AddComponent<FieldController>();
        var lockIcon = new GameObject("UserTriggerLock").AddComponent<UserTriggerLock>();
        lockIcon.transform.SetParent(field.transform);
        Set(lockIcon, "inputCommand", command);
        ((UnityEngine.Events.UnityEvent)Get(lockIcon.gameObject.AddComponent<BattleButton>(), "onClick")).AddListener(lockIcon.Toggle);
        Set(field, "userTriggerLock", lockIcon);
        var summon = Part<EffectSummon>(field.transform, "EffectSummon");
        summon.gameObject.AddComponent<Animator>();
        Set(field, "_effectSummon", summon);
        Set(field, "summonSickLock", Part<SummonSickLock>(field.transform, "SummonSickLock"));
        return field;
    }
}
