using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The card, deck, power-up, trade and partner pages and dialogs of the Home scene, with the parts their prefabs hold:
/// scrolls with their row templates, card cells, tabs, toggles and the card detail pages.
/// </summary>
public static partial class Scenes
{
    static readonly List<Component> cardDetailUsers = new List<Component>(); // pages that hold the scene's CardDetailDialog

    static void Wire(CardListPage page)
    {
        Set(page, "_scroll", CardParts.Scroll<CardItemGroupCardListPage>(page, row => CardParts.Cells<CardItemScrollable>(row, 5)));
        CardParts.Switch(page, "_filter");
        CardParts.Switch(page, "_sort");
    }

    static void Wire(SortFilterDialog dialog)
    {
        Tabs(dialog, "_ui", 2, "_ui", "Button");
        Tabs(dialog, "_category", Enum.GetValues(typeof(SortCategory)).Length, "_category", "Button");
        Tabs(dialog, "_order", 2, "_order", "Button");
        // One toggle per key: elements 1-6 and races 1-8 (keyed from 0), costs 0-9, rarities 1-4, levels 0-4.
        foreach (var (field, count) in new[] { ("_element", 6), ("_race", 8), ("_cost", 10), ("_rare", 4), ("_level", 5) })
            Set(dialog, field, Enumerable.Range(0, count).Select(i => Part<UI_ToggleOneButton>(dialog.transform, field + i)).ToArray());
    }

    static void Wire(CardDetailDialog dialog)
    {
        foreach (var user in cardDetailUsers) Set(user, "_dialog", dialog);
        cardDetailUsers.Clear();

        // A paging view over a one-row recycling grid; each page holds a CardItemDetailElement.
        var element = PagingView<CardItemDetailElement>(dialog, "Paging", new Vector2(600, 800), dialog.OnValueChanged, ScrollRectPaging.Mode.Edge);
        Set(element, "_parent", dialog);
        Set(element, "_cardDetail", CardParts.Own(Part<CardItemDetail>(element.transform, "Detail")));
        foreach (var button in new[] { "_leader", "_voice", "_deckEdit" }) CardParts.Switch(element, button);
        var levels = Part<RectTransform>(element.transform, "Levels");
        // One button per level of a card line: every line in the master data has two.
        Set(element, "_levelButtons", Enumerable.Range(0, 2).Select(i => CardParts.Switch(levels, null, "Level" + i)).ToArray());
        OwnParts(element);
    }

    static void Wire(CardPowerupPage page)
    {
        Set(page, "_deckArea", Part<CardItemDropAreaEditingDeck>(page.transform, "DropArea"));
        Set(page, "_baseCard", CardParts.Own(Part<CardItemScrollable>(page.transform, "BaseCard")));
        Set(page, "_materialCard", CardParts.Own(Part<CardItemScrollable>(page.transform, "MaterialCard")));
        Set(page, "_parent", Part<RectTransform>(page.transform, "Materials").gameObject);
        var proto = CardParts.Draggable(page, page.transform, CardItemDraggable.OpenDisplayType.Powerup, CardParts.Lifted(page));
        proto.gameObject.SetActive(false);
        Set(page, "_cardItemProto", proto.gameObject);
        var effect = Part<PowerupEffectController>(page.transform, "Effect");
        foreach (var card in new[] { "_baseCard", "_materialCard", "_resultCard" }) Set(effect, card, CardParts.Own(Part<CardItemDetail>(effect.transform, card)));
        effect.gameObject.SetActive(false);
        Set(page, "powerupEffectController", effect);
    }

    static void Wire(CardPowerupDialog dialog) => Set(dialog, "_cardItem", CardParts.Own(Part<CardItemScrollable>(dialog.transform, "Card")));


    static void Wire(DeckTopPage page) => Set(page, "_scroll", CardParts.Scroll<DeckItem>(page, row => { }));

    static void Wire(DeckDialog dialog) => Set(dialog, "_scroll", CardParts.Scroll<CardSleeveItem>(dialog, row => Set(row, "dialog", dialog)));

    static void Wire(DeckDetailPage page)
    {
        Set(page, "_parent", Part<RectTransform>(page.transform, "Cards").gameObject);
        var proto = CardParts.Own(Part<CardItemScrollable>(page.transform, "CardProto"));
        proto.gameObject.SetActive(false);
        Set(page, "_cardItemProto", proto.gameObject);
        CardParts.Switch(page, "_use");
        cardDetailUsers.Add(page);
    }

    static void Wire(DeckEditPage page)
    {
        // The deck sits above the collection: collection cards are pulled up into the deck, deck cards down out of it.
        Set(page, "_deckArea", Part<CardItemDropAreaEditingDeck>(page.transform, "DeckArea"));
        Set(page, "_listArea", Part<CardItemDropAreaEditingCard>(page.transform, "ListArea"));
        var lifted = CardParts.Lifted(page);
        Set(page, "_deckList", CardParts.Scroll<CardItemGroupEditingDeck>(page, row =>
        {
            for (int i = 0; i < 2; i++) CardParts.Draggable(page, row.transform, CardItemDraggable.OpenDisplayType.DeckEditOut, lifted);
        }));
        Set(page, "_cardList", CardParts.Scroll<CardItemGroupEditingCard>(page, row =>
        {
            for (int i = 0; i < 2; i++) CardParts.Draggable(page, row.transform, CardItemDraggable.OpenDisplayType.DeckEditIn, lifted);
        }));
        CardParts.Switch(page, "_filter");
        CardParts.Switch(page, "_sort");
        cardDetailUsers.Add(page);
    }

    static void Wire(SoloPartnerPage page)
    {
        Set(page, "_scroll", CardParts.Scroll<PartnerOrCostumeItem>(page, row => { }));
        Tabs(page, "_tab", 2, "_tab", "Button");
        Set(page, "_fullScreenComponents", new UI_FullScreenHelperBase[] { Part<UI_FullScreenUIHelper>(page.transform, "Panel") });
    }
}

/// <summary>The parts of the card pages' prefabs.</summary>
static class CardParts
{
    /// <summary>Fills a part's empty object, button, image and text references with its own children (a text inside
    /// its own badge), so that each copy of it carries its own.</summary>
    public static T Own<T>(T part) where T : Component
    {
        for (var type = part.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.GetValue(part) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(part, Scenes.Obj(part.transform, f.Name));
                else if (f.FieldType == typeof(Text)) f.SetValue(part, Scenes.Part<Text>(Scenes.Part<Image>(part.transform, f.Name + "Badge").transform, f.Name));
                else if (f.FieldType == typeof(Button) || f.FieldType == typeof(Image) || f.FieldType == typeof(RawImage)) f.SetValue(part, Scenes.Part(part.transform, f.Name, f.FieldType));
            }
        return part;
    }

    /// <summary>A button that switches its sprite, set into the owner's field (or only made when field is null).</summary>
    public static Button Switch(Component owner, string field, string name = null)
    {
        var button = Scenes.Part<Button>(owner.transform, name ?? field);
        button.gameObject.AddComponent<UI_SpriteSwitch>();
        if (field != null) Scenes.Set(owner, field, button);
        return button;
    }

    /// <summary>A ScrollRect whose content is an InfiniteScrollEx cloning a row template, filled and then given its own parts.</summary>
    public static InfiniteScrollEx Scroll<TRow>(Component owner, Action<TRow> fill) where TRow : Component
    {
        var content = Scenes.List(owner, "Scroll", "Content", "Row", out TRow row);
        fill(row);
        Own(row);
        return content;
    }

    public static void Cells<T>(Component row, int count) where T : CardItemBase
    {
        for (int i = 0; i < count; i++) Own(Scenes.Part<T>(row.transform, "Card" + i));
    }

    /// <summary>The lifted copy's template, shown while a card is dragged.</summary>
    public static GameObject Lifted(Component page)
    {
        var lifted = Own(Scenes.Part<CardItemDroppable>(page.transform, "Lifted")).gameObject;
        lifted.SetActive(false);
        return lifted;
    }

    public static CardItemDraggable Draggable(Component page, Transform parent, CardItemDraggable.OpenDisplayType type, GameObject lifted)
    {
        var card = Scenes.Part<CardItemDraggable>(parent, "Card");
        Scenes.Set(card, "_openDisplayType", type);
        Scenes.Set(card, "_parent", page.gameObject);
        Scenes.Set(card, "_droppableItemProto", lifted);
        return Own(card);
    }
}
