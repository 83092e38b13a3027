using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Journey
{
    /// <summary>From Home: the footer's shop button, then the gem button (the age check comes first, when asked for).</summary>
    public static void TapGems()
    {
        Player.Tap(Player.Find<FooterParts>(), "_shop");
        Player.Tap((Component)Scenes.Get(Player.Wait<ShopTopPage>(), "_gem"), "_button");
    }

    /// <summary>The birthday picked in the age dialog's drop-downs, then confirmed.</summary>
    public static void EnterBirthday(int year, int month, int day, Action<string> log)
    {
        var dialog = Player.Wait<AgeVerificationDialog>();
        Choose(dialog, "_year", year);
        Choose(dialog, "_month", month);
        Choose(dialog, "_day", day);
        Player.Tap(dialog, "_submit");
        var confirm = Player.Wait<AgeVerificationConfirmDialog>();
        log("Birthday to confirm: " + ((Text)Scenes.Get(confirm, "_age")).text);
        Player.Tap(confirm, "_submit");
    }

    /// <summary>Picks the drop-down's option that reads the number, as a tap on it would.</summary>
    public static void Choose(Component owner, string dropdown, int number)
    {
        var d = (Dropdown)Scenes.Get(owner, dropdown);
        d.value = d.options.FindIndex(o => o.text == number.ToString());
    }

    /// <summary>The shop's items as listed, each with its price and whether it can be bought.</summary>
    public static ShopContentItem[] ShopItems(Action<string> log)
    {
        Player.Wait<ShopContentPage>();
        var items = UnityEngine.Object.FindObjectsOfType<ShopContentItem>().Where(x => x.gameObject.activeInHierarchy).ToArray();
        foreach (var item in items)
            log("Shop item: " + ((Text)Scenes.Get(item, "_title")).text + " " + ((Text)Scenes.Get(item, "_price")).text
                + (Visible(item, "_disable") ? " (over the limit)" : ""));
        return items;
    }

    /// <summary>The message the shop page shows once the store has answered, closed with its button.</summary>
    public static string PurchaseMessage()
    {
        var dialog = Player.Wait<SingleDialog>();
        var text = DialogText(dialog);
        Player.Tap(dialog, "_cancel");
        Player.Until(() => !dialog.gameObject.activeInHierarchy, "the message closed");
        Player.Wait<ShopContentPage>();
        return text;
    }
}
