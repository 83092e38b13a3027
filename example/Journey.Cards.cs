using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Journey
{
    /// <summary>A new player taken past the tutorial (step 10): Title again, then the Home page, the news closed.</summary>
    public static GameServerStandIn.Player CardsHome(GameServerStandIn.GameServer server, Action<string> log)
    {
        NewPlayer("カナデ", log);
        var player = server.Players[PlayerPrefs.GetString("prefix_playerprefs_uuid")];
        HomeAtStep10(server, log, false);
        CloseNewsPopup();
        return player;
    }

    public static void TapButton(Button button)
    {
        button.onClick.Invoke();
        EngineHost.Step();
    }

    /// <summary>A finger on the screen, lifted in the next frame.</summary>
    public static void TapScreen()
    {
        EngineHost.MouseButtonDown = true;
        EngineHost.Step();
        EngineHost.MouseButtonDown = false;
        EngineHost.Step();
    }

    /// <summary>
    /// A finger presses the card, pulls it by <paramref name="pull"/>, holds it a few frames and lets go over the drop
    /// area: the events the EventSystem sends, in its order (press, begin drag, drag; then release, drop, end drag).
    /// </summary>
    public static void Drag(Component card, Component area, Vector2 pull)
    {
        var start = (Vector2)card.transform.position;
        var finger = new PointerEventData(EventSystem.current) { pointerId = 0, position = start, pressPosition = start };
        ExecuteEvents.Execute(card.gameObject, finger, ExecuteEvents.pointerDownHandler);
        finger.position = start + pull;
        finger.delta = pull;
        finger.dragging = true;
        ExecuteEvents.Execute(card.gameObject, finger, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(card.gameObject, finger, ExecuteEvents.dragHandler);
        EngineHost.RunFrames(3);
        ExecuteEvents.Execute(card.gameObject, finger, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.ExecuteHierarchy(area.gameObject, finger, ExecuteEvents.dropHandler);
        ExecuteEvents.Execute(card.gameObject, finger, ExecuteEvents.endDragHandler);
        EngineHost.Step();
    }

    /// <summary>The footer's card button, then one of the card menu's buttons (_deck, _cardList, _powerUp).</summary>
    public static void CardMenu(string button)
    {
        Player.Tap(Player.Find<FooterParts>(), "_card");
        Player.Tap((Component)Scenes.Get(Player.Wait<CardTopPage>(), button), "_button");
    }

    /// <summary>Opens the sort or filter dialog from the page's button, makes the choice and taps the dialog's button.</summary>
    public static void SortFilter(Component page, string button, Action<SortFilterDialog> choose, string submit)
    {
        Player.Tap(page, button);
        var dialog = Player.Wait<SortFilterDialog>();
        choose(dialog);
        Player.Tap(dialog, submit);
        Player.Until(() => Player.Find<SortFilterDialog>() == null && !UIManager.Instance.isUIChangingOrGuarding, "the dialog closed");
    }

    public static void Tab(Component owner, string group, int index) =>
        TapButton(((System.Collections.Generic.List<UI_Tab>)Scenes.Get(Scenes.Get(owner, group), "_list"))[index].button);

    public static void Toggle(SortFilterDialog dialog, string row, int index) =>
        TapButton(((UI_ToggleOneButton[])Scenes.Get(dialog, row))[index].GetComponent<Button>());
}

