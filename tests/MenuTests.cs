/*
 * Boots the server, reaches home at step 10 with the news popup closed, and walks the menu from
 * the footer's menu button. One test follows help, support, the purchase log, the agreement and
 * the way back to the title. Another moves the sound sliders and a toggle, then reopens the
 * settings to read them back. The last downloads a voice chapter and reopens the download page to
 * find nothing left. All three share Menu and TapMenu.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu pages (MenuTopPage, MenuOtherPage), the settings (MenuSettingPage) and the voice download (MenuSoundDLPage).
[Collection("engine")]
public class MenuTests
{
    /// <summary>
    /// Reads the text of a Text held in a named field of the owner, fetched by name through
    /// Scenes.Get.
    /// </summary>
    static string Text(Component owner, string field) => ((Text)Scenes.Get(owner, field)).text;

    /// <summary>
    /// Needs FooterParts on screen; taps its menu button and waits for the top page.
    /// </summary>
    static MenuTopPage Menu()
    {
        Player.Tap(Player.Find<FooterParts>(), "_menu");
        return Player.Wait<MenuTopPage>();
    }

    /// <summary>
    /// Menu entries are UI_ButtonWithHelp fields, so the tap goes to their inner _button.
    /// </summary>
    static void TapMenu(MenuTopPage menu, string field) => Player.Tap((UI_ButtonWithHelp)Scenes.Get(menu, field), "_button");

    [Fact]
    public void MenuShowsThePurchaseLogAndWebPagesAndGoesBackToTitle()
    {
        using var server = StartTests.Boot();
        Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        var player = server.Players.Values.Single();
        (player.Currencies[10], player.Currencies[11]) = (120, 30); // gems bought and won elsewhere
        var menu = Menu();
        TapMenu(menu, "_help");
        // Help goes to EngineHost.OpenedUrls, while support below opens an in-app UniWebView.
        Assert.Contains("http://www.game.example/webview/help/", EngineHost.OpenedUrls);

        // The support page opens in a web view with the player's id; the page waits until it is closed.
        TapMenu(menu, "_contact");
        var view = Player.Find<UniWebView>();
        Assert.StartsWith("https://www.game.example/webview/support/?user_id=100000001&", view.Url);
        Assert.True(view.IsShowing && menu.isGuarding);
        view.Close();
        // One Step lets the page react to the close before its guard is read.
        EngineHost.Step();
        Assert.False(menu.isGuarding);
        Assert.Null(Player.Find<UniWebView>());

        TapMenu(menu, "_other");
        var other = Player.Wait<MenuOtherPage>();
        Player.Tap(other, "_purchase");
        var log = Player.Wait<SingleDialog>();
        // The localized template takes currency 10 first and currency 11 second, so 120 and 30
        // fill it in that order.
        Assert.Equal(string.Format(LangaugeManager.Instance.LocalizeText("DialogText_Currencies"), 120, 30), Text(log, "_content"));
        Player.Tap(log, "_cancel");
        Player.Wait<MenuOtherPage>();
        Player.Tap(other, "_agreement");
        Assert.Equal("http://app.example/webview/legal/kiyaku.html", Player.Find<UniWebView>().Url);
        Player.Find<UniWebView>().Close();

        Player.Tap(Player.Find<FooterParts>(), "_back");
        TapMenu(Player.Wait<MenuTopPage>(), "_title");
        Player.Wait<TitlePage>();
    }

    [Fact]
    public void SettingsSetTheCriVolumesAndKeepTheToggles()
    {
        using var server = StartTests.Boot();
        Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        TapMenu(Menu(), "_setting");
        var setting = Player.Wait<MenuSettingPage>();
        Slider Slider(string field) => (Slider)Scenes.Get(setting, field);
        Assert.Equal((3f, 5f, 10f), (Slider("_bgm").value, Slider("_se").value, Slider("_voice").value));
        Slider("_bgm").value = 7;
        Slider("_se").value = 2;
        Slider("_voice").value = 4;
        // Each slider value is divided by 10 into a CRI category volume, so 7 gives 0.7 for BGM.
        // The voice slider sets both Voice and NAVI, so 4 gives 0.4 for each.
        Assert.Equal((0.7f, 0.2f, 0.4f, 0.4f), (CriAtom.CategoryVolumes["BGM"], CriAtom.CategoryVolumes["SE"], CriAtom.CategoryVolumes["Voice"], CriAtom.CategoryVolumes["NAVI"]));
        Player.Tap((UI_ToggleTwoButton)Scenes.Get(setting, "_cutin"), "_on");
        // The default of 1 makes this fail if nothing was stored under the cutin key.
        Assert.Equal(0, PlayerPrefs.GetInt("prefix_playerprefs_cutin", 1));
        Player.Tap(setting, "_close");

        // Shown again, the page reads back what was saved.
        TapMenu(Player.Wait<MenuTopPage>(), "_setting");
        Player.Wait<MenuSettingPage>();
        // The slider reads back 7, and the stored BGM volume under the environment-prefixed key
        // stays 0.7.
        Assert.Equal((7f, 0.7f), (Slider("_bgm").value, PlayerPrefs.GetFloat(Assets.CRISoundPlayer.GetEnvString() + "BgmVolume")));
        // Slider and this read both go through the first setting reference, so they hold only
        // while the reopened page is that same object.
        Assert.False(((UI_ToggleTwoButton)Scenes.Get(setting, "_cutin")).Value);
    }

    [Fact]
    public void VoiceDownloadFetchesAChapterOnlyWhileItIsNotCurrent()
    {
        using var server = StartTests.Boot();
        Journey.HomeAtStep10(server, _ => { });
        Journey.CloseNewsPopup();
        var menu = Menu();
        TapMenu(menu, "_sound");
        var page = Player.Wait<MenuSoundDLPage>();
        var buttons = ((GameObject)Scenes.Get(page, "_parent")).GetComponentsInChildren<Button>();
        Assert.Equal(2, buttons.Length); // all, then chapter 1
        Assert.Equal("第1章", buttons[1].transform.parent.GetComponentInChildren<Text>().text);
        // The click is invoked directly and is confirmed by a DoubleDialog before the download
        // runs.
        buttons[1].onClick.Invoke();
        Player.Tap(Player.Wait<DoubleDialog>(), "_submit");
        var done = Player.Wait<SingleDialog>();
        Assert.Equal(LangaugeManager.Instance.LocalizeText("DialogText_SoundDownload_Success"), Text(done, "_content"));
        Player.Tap(done, "_cancel");
        // Polled because the list is rebuilt empty only after the chapter becomes current.
        Player.Until(() => ((GameObject)Scenes.Get(page, "_parent")).GetComponentsInChildren<Button>().Length == 0, "the emptied list");
        var file = Path.Combine(EngineHost.PersistentDataPath, "Sound", "ADV_01.acb");
        Assert.Equal(File.ReadAllBytes(Path.Combine(server.AssetRoot, "Sound", "ADV_01.acb")), File.ReadAllBytes(file));
        // The cue sheet is registered under the downloaded file's path without its .acb extension.
        Assert.True(CriAtom.CueSheets.ContainsKey(Path.Combine(EngineHost.PersistentDataPath, "Sound", "ADV_01")));

        // Shown again: the chapter is current, so nothing is offered or fetched.
        Player.Tap(Player.Find<FooterParts>(), "_back");
        TapMenu(Player.Wait<MenuTopPage>(), "_sound");
        SingleDialog noFileDialog = null; // shown while the page change waits on it
        // The dialog exists before it is displayed, so the wait is for its Show state rather than
        // for its presence.
        Player.Until(() => (noFileDialog = Player.Find<SingleDialog>()) != null && noFileDialog.displayState == DisplayState.Show, "the no-file dialog");
        Assert.Equal(LangaugeManager.Instance.LocalizeText("DialogText_SoundDownload_Error_NoFile"), Text(noFileDialog, "_content"));
        // Single: the update for ADV_01.acb is logged once, so the second visit fetched nothing.
        Assert.Single(EngineHost.Logs, l => l.Contains("データ更新") && l.Contains("Sound/ADV_01.acb"));
    }
}
