/*
 * Serves as the menu hub: Start wires each button to open another page, an external URL, an in-app
 * web view or the title scene. Every subscription is tied to the page's gameObject through AddTo,
 * so it ends when that object is destroyed. Showing the page also starts the menu BGM once the
 * base awake step is done.
 */
using System.Collections;
using Assets;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuTopPage : PagePresenter, IRightNavigationParts, IHelpParts, IBgEffect  
{
    [SerializeField] private UI_ButtonWithHelp _profile;
    [SerializeField] private UI_ButtonWithHelp _help;
    [SerializeField] private UI_ButtonWithHelp _setting;
    [SerializeField] private UI_ButtonWithHelp _wiki;
    [SerializeField] private UI_ButtonWithHelp _sound;
    [SerializeField] private UI_ButtonWithHelp _takeover;
    [SerializeField] private UI_ButtonWithHelp _other;
    [SerializeField] private UI_ButtonWithHelp _contact;
    [SerializeField] private UI_ButtonWithHelp _title;
    
    /// <summary>
    /// Prefab instantiated for each web view; it must have a UniWebView among its children, because
    /// OpenWebView relies on finding one there.
    /// </summary>
    [SerializeField] private GameObject _webviewProto;

    private void Start()
    {
        _profile.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.Profile)).AddTo(gameObject);
        
        _help.button.OnClickAsObservable().Subscribe(_ => Application.OpenURL("http://www.game.example/webview/help/")).AddTo(gameObject);
        
        _setting.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MenuSetting)).AddTo(gameObject);
        _wiki.button.OnClickAsObservable().Subscribe(_ => Application.OpenURL("https://appmedia.jp/revolve")).AddTo(gameObject);
        _sound.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MenuSoundDL)).AddTo(gameObject);
        _takeover.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MenuTakeover)).AddTo(gameObject);
        _other.button.OnClickAsObservable().Subscribe(_ => SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MenuOther)).AddTo(gameObject);

        _contact.button.OnClickAsObservable().Subscribe(_ =>
        {
            string deviceModel = SystemInfo.deviceModel;
            // Player id, app version, device model and OS are passed to the support page as query
            // parameters.
            var whole_url =
                $"https://www.game.example/webview/support/?user_id={SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId}&app_version={Application.version}&device_model={deviceModel}&os={SystemInfo.operatingSystem}";
                
                
            OpenWebView(whole_url);
        }).AddTo(gameObject);
        // The scene to load is named by the Scene enum value's name.
        _title.button.OnClickAsObservable().Subscribe(_ => SceneManager.LoadScene(Scene.Title.ToString())).AddTo(gameObject);
    }

    private void OpenWebView(string url)
    {
        var uiInstance = Instantiate(_webviewProto);
        var webview = uiInstance.GetComponentInChildren<UniWebView>();

        // The guard is held while the web view is open and is released only by the close handler
        // below.
        var guard = GetGuardDisposable();

        // When the view asks to close, the whole instantiated prefab is destroyed and the guard is
        // released; returning true lets the close go ahead.
        webview.OnShouldClose += view =>
        {
            Destroy(uiInstance);
            guard.Dispose();
            return true;
        };
        webview.Load(url, false);
        webview.Show();
    }

    string IRightNavigationParts.GetTitle()
    {
        return SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("Title_Menu");
    }

    public override IEnumerator OnShowAwake()
    {
        yield return base.OnShowAwake();
        // The BGM starts only after the base awake coroutine has finished.
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_02", true);
    }

    void IHelpParts.OnHelp()
    {
        Application.OpenURL("http://www.game.example/webview/help/menu.html");
    }

    BgEffectParts.ColorCategory IBgEffect.GetBgColor()
    {
        return BgEffectParts.ColorCategory.Red;
    }
}
