/*
 * Settings page that binds four volume sliders to the sound player's static volumes and four
 * two-way toggles to PlayerPrefs flags. Start registers listeners that write each change through
 * at once. OnShowStart loads the current values into the controls each time the page is shown.
 * Volumes are stored as the slider value divided by SLIDER_WEIGHT_VALUE, and flags as 1 or 0 under
 * fixed keys. Explicit interface methods give the frame its title, subtitle, help link, back
 * action and red background.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MenuSettingPage : PagePresenter, IRightNavigationParts, IHelpParts, ILowerSubTitleParts, IBackButton, IBgEffect
{
    /// <summary>
    /// Scale between slider and volume: slider 7 stores volume 0.7, and volume 0.7 shows as slider
    /// 7.
    /// </summary>
    private const float SLIDER_WEIGHT_VALUE = 10f;
    [SerializeField]
    private Slider _se;
    [SerializeField]
    private Slider _bgm;
    [SerializeField]
    private Slider _navi;
    [SerializeField]
    private Slider _voice;
    [SerializeField]
    private UI_ToggleTwoButton _turnEnd;
    [SerializeField]
    private UI_ToggleTwoButton _cutin;
    [SerializeField]
    private UI_ToggleTwoButton _legend;
    [SerializeField]
    private UI_ToggleTwoButton _emote;
    [SerializeField]
    private UI_Button _close;
    private void Start()
    {
        //効果音
        _se.onValueChanged.AddListener(delegate {
            // Each change sets one volume, then calls UpdateVolume to apply it.
            Assets.CRISoundPlayer.SeVolume = _se.value / SLIDER_WEIGHT_VALUE;
            Assets.CRISoundPlayer.UpdateVolume();
        });
        //BGM
        _bgm.onValueChanged.AddListener(delegate {
            Assets.CRISoundPlayer.BgmVolume = _bgm.value / SLIDER_WEIGHT_VALUE;
            Assets.CRISoundPlayer.UpdateVolume();
        });

        //ナビ
        _navi.onValueChanged.AddListener(delegate {
            Assets.CRISoundPlayer.NaviVolume = _navi.value / SLIDER_WEIGHT_VALUE;
            Assets.CRISoundPlayer.UpdateVolume();
        });
        //ボイス
        _voice.onValueChanged.AddListener(delegate {
            Assets.CRISoundPlayer.VoiceVolume = _voice.value / SLIDER_WEIGHT_VALUE;
            Assets.CRISoundPlayer.UpdateVolume();
        });

        // Each toggle saves its state at once under its own key. These keys must match the ones
        // read in OnShowStart.
        _turnEnd.OnToggleChanged += delegate (bool enable) { PlayerPrefsSetBool("prefix_playerprefs_turnend", enable); };//ターン終了ボタン
        _cutin.OnToggleChanged += delegate (bool enable) { PlayerPrefsSetBool("prefix_playerprefs_cutin", enable); };//アビリティカットイン演出
        _legend.OnToggleChanged += delegate (bool enable) { PlayerPrefsSetBool("prefix_playerprefs_legend", enable); };//LV5アビリティ演出
        _emote.OnToggleChanged += delegate (bool enable) { PlayerPrefsSetBool("prefix_playerprefs_emote", enable); };//相手のエモート演出
        //閉じる
        if (_close != null)
        {
            // The close button is optional; when it is not assigned, Start skips this
            // subscription.
            _close.OnClickAsObservable()
                        .Subscribe(_ =>
                        {
                            SingletonMonoBehaviour<UIManager>.Instance.HidePage();
                        }).AddTo(gameObject);
        }
    }
    void PlayerPrefsSetBool(string key,bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Only a stored 1 reads as true. A missing key falls back to defaultValue, so passing 1 makes
    /// an unset flag read as on.
    /// </summary>
    bool PlayerPrefsGetBool(string key,int defaultValue)
    {
        return PlayerPrefs.GetInt(key, defaultValue) == 1;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Converts the stored volumes back to slider units. All four toggles show as on when their
        // keys have never been set.
        _se.value = Assets.CRISoundPlayer.SeVolume * SLIDER_WEIGHT_VALUE;
        _bgm.value = Assets.CRISoundPlayer.BgmVolume * SLIDER_WEIGHT_VALUE;
        _navi.value = Assets.CRISoundPlayer.NaviVolume * SLIDER_WEIGHT_VALUE;
        _voice.value = Assets.CRISoundPlayer.VoiceVolume * SLIDER_WEIGHT_VALUE;
        _turnEnd.ChangeToggle(PlayerPrefsGetBool("prefix_playerprefs_turnend", 1));
        _cutin.ChangeToggle(PlayerPrefsGetBool("prefix_playerprefs_cutin", 1));
        _legend.ChangeToggle(PlayerPrefsGetBool("prefix_playerprefs_legend", 1));
        _emote.ChangeToggle(PlayerPrefsGetBool("prefix_playerprefs_emote", 1));
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Menu");
    }
    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://app.example/webview/help/menu.html#sub04");
    }
    string ILowerSubTitleParts.GetSubTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("SubTitle_Setting");
    }
    void IBackButton.OnBack()
    {
        SingletonMonoBehaviour<UIManager>.Instance.HidePage();
    }
    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Red;
    }
}
