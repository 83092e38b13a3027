/*
 * Drives the title screen from the server check to the first real screen. OnPreShow runs first: it
 * queries the build endpoint, picks the connection target and network app id from the returned
 * build number, and logs in only if the terms were already accepted. After the show completes,
 * OnDisplayTask waits for the splash screen and intro animation, and only then do the panel and
 * menu buttons react. A panel tap runs LoadingTask, which may ask for terms acceptance and a name,
 * and then ShowPage loads master data and routes by the stored tutorial progress. The isTask flag
 * stops that chain from starting twice until ShowPage reaches its end or OnPreShow resets it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityEngine.SceneManagement;

public class TitlePage : PagePresenter
{
    [SerializeField]
    private Button _panel; //パネルボタン

    [SerializeField]
    private Button _menu; //メニュー遷移ボタン

    [SerializeField]
    private Button _debug; //デバッグボタン

    [SerializeField]
    private Animator _anim; //アニメーター

    [SerializeField]
    private Text _userId; //ユーザーidテキスト

    [SerializeField]
    private Text _version; //バージョンテキスト

    /// <summary>
    /// Set only by OnDisplayTask; both button streams drop clicks while it is false, so taps during
    /// the splash or intro animation are ignored.
    /// </summary>
    private bool _isFinishedDisplayAnimation; //表示アニメーション終了かどうか

    /// <summary>
    /// Cleared only at the very end of ShowPage and in OnPreShow; paths that exit early leave it
    /// set, so later panel taps do nothing.
    /// </summary>
    private bool isTask;//一度だけ開始する非同期処理のためのフラグ
    private bool isTutorialSkip;

    /// <summary>
    /// 開始時
    /// </summary>
    private void Start()
    {
        // The Where filter reads the flag at click time, so the subscription can be made here
        // before the animation has finished.
        this._panel.OnClickAsObservable().Where(_ => this._isFinishedDisplayAnimation).Subscribe(_ =>
        {
            // The click sound plays only once OnShowStart has initialised the sound player and set
            // isInit.
            if (SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.isInit)
            {
                SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe("SE_66");
            }
            // Each accepted tap starts a new coroutine; LoadingTask returns at once if a run is
            // already in progress.
            StartCoroutine(LoadingTask());
        }).AddTo(this.gameObject);
        this._menu.OnClickAsObservable().Where(_ => this._isFinishedDisplayAnimation).Subscribe(_ =>
        {
            SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.TopMenu);
        }).AddTo(this.gameObject);
    }

    /// <summary>
    /// Gets the user past terms acceptance and login and requests the commons endpoint, then goes
    /// either to name input or straight to ShowPage depending on tutorial progress.
    /// </summary>
    private IEnumerator LoadingTask()
    {
        if ( isTask == true ) { yield break; }
        isTask = true;

        // 0 means the terms have not been accepted yet; it becomes 1 once the user agrees, and
        // OnPreShow reads the same key to decide whether to log in early.
        var agreement = PlayerPrefs.GetInt("prefix_playerprefs_agreement", 0);

        if (agreement == 0)
        {
            var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.AgreementWebView, new AgreementWebViewDialogData()
            {
                title = "利用規約",
                url = "http://terms.example/webview/legal/kiyaku.html"
            });

            yield return dialog.WaitForDecide();

            // Refusing reloads the title scene, which restarts the whole flow, so the user is
            // asked again on the next tap.
            if (dialog.decisionType == DecisionType.No)
            {
                SceneManager.LoadScene(Scene.Title.ToString());
                yield break;
            }
            else
            {
                // Saved before the login, so the terms count as accepted even if the login below
                // throws.
                PlayerPrefs.SetInt("prefix_playerprefs_agreement", 1);
                // First-time users log in here rather than in OnPreShow, because OnPreShow skips
                // login while the flag is still 0.
                using (GetGuardDisposable())
                {
                    //ログイン
                    System.Exception err = null;
                    // LoginTask reports failure through the callback instead of throwing, so the
                    // error is captured and rethrown after the yield.
                    yield return SingletonMonoBehaviour<UserDataRepository>.Instance.LoginTask(ex => err = ex);
                    //エラーの場合は割愛
                    if (err != null) { throw err; }//デバッグビルドの場合はスタックトレースによりLogを表示、製品ビルドの場合はそのままエラー処理

                }

            }
        }

        var api = ObservableClient.Get<CommonResponse>("commons");
        yield return api;

        // On failure the handler shows the error and the chain stops without resetting isTask.
        if (api.HasError)
        {
            yield return ObservableClient.DialogHandler(api);
            yield break;
        }

        // A tutorial value below 1 means no name has been chosen yet; OnNameChangeTask posts the
        // name together with tutorial 1.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 1)
        {
            yield return OnNameChangeTask();
        }
        else
        {
            StartCoroutine(ShowPage());
        }
    }

    /// <summary>
    /// Asks for a player name and posts it with tutorial 1; on an API error it shows the error and
    /// starts itself again, so the user is prompted until the post succeeds.
    /// </summary>
    private IEnumerator OnNameChangeTask()
    {
        var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Input, new InputDialogData()
        {
            title = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogTitle_ChangeUserName"),
            introText = SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_ChangeUserName"),
            initialValue = "ミナト",
            maxLength = 8
        }) as InputDialog;

        yield return dialog.WaitForDecide();

        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

        var data = new Dictionary<string, string>();
        // The entered name is read from the repository's editingString, not from the dialog
        // object.
        data.Add("name", SingletonMonoBehaviour<UserDataRepository>.Instance.editingString);
        data.Add("tutorial", 1.ToString());

        var api = ObservableClient.Post<CommonResponse>("commons", data);

        using (GetGuardDisposable())
        {
            yield return api;
        }

        if (api.HasError)
        {
            yield return ObservableClient.DialogHandler(api);
            // Retrying in a fresh coroutine lets this one end; the retry reopens the name dialog
            // with the same defaults.
            StartCoroutine(OnNameChangeTask());
            yield break;
        }

        SingletonMonoBehaviour<UserDataRepository>.Instance.common.Name = SingletonMonoBehaviour<UserDataRepository>.Instance.editingString;
        // Tutorial is taken from the server response rather than set to 1, so ShowPage routes by
        // whatever value the server stored.
        SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial = api.Result.Commons.Tutorial;
        AppsflyerSettings.OnTracking(AppsFlyerEventType.Tutorial_InputName);
        StartCoroutine(ShowPage());
    }

    /// <summary>
    /// Loads master data and routes by tutorial progress: values 1 to 3 start the first main-story
    /// quest in the Adventure scene, and any other value goes to the loading page, first asking the
    /// user to confirm a data download when needed.
    /// </summary>
    private IEnumerator ShowPage()
    {
        if(isTutorialSkip)
        {
            var data = new Dictionary<string, string>();
            data.Add("tutorial", 10.ToString());

            var api = ObservableClient.Post<CommonResponse>("commons", data);

            using (GetGuardDisposable())
            {
                yield return api;
            }

            // The local value is raised to 10 only if the post succeeded; on error the old value
            // drives the switch below.
            if (!api.HasError)
            {
                SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial = 10;
            }
        }

        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            // Master data is fully loaded before either route below runs.
            yield return SingletonMonoBehaviour<MasterDataRepository>.Instance.MasterDataLoadAll();
        }

        switch (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial)
        {
            case 1:
            case 2:
            case 3:
                using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
                {
                    SingletonMonoBehaviour<UserDataRepository>.Instance.tutorialKey = "tutorial_001";

                    var mainStoryApi = ObservableClient.Get<QuestResponse>("story/main");
                    yield return mainStoryApi;
                    yield return ObservableClient.DialogHandler(mainStoryApi);
                    if (mainStoryApi.HasError)
                        yield break;

                    SingletonMonoBehaviour<UserDataRepository>.Instance.quests = mainStoryApi.Result.Quests;
                    // Picks the quest with id 1 from the freshly fetched list; its id builds the
                    // start URL below.
                    UserQuestModel quest = SingletonMonoBehaviour<UserDataRepository>.Instance.quests.FirstOrDefault(x => x.QuestId == 1);
                    SingletonMonoBehaviour<UserDataRepository>.Instance.SetQuestData(quest);

                    var storyApi = ObservableClient.Get<QuestStartResponse>($"story/start/main/{ quest.QuestId }");
                    yield return storyApi;
                    yield return ObservableClient.DialogHandler(storyApi);
                    if (storyApi.HasError)
                        yield break;

                    // The start token is stored in the shared repository before the scene switch.
                    SingletonMonoBehaviour<UserDataRepository>.Instance.token = storyApi.Result.Quests.Token;

                    //チュートリアル開始
                    if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial != 3) // 体験をした場合はアドベンチャーをプレイしてからシナリオを開始するので
                    {
                        // For tutorial 1 or 2 the end adventure is switched off; at 3
                        // mustPlayEndAdv keeps its current value.
                        SingletonMonoBehaviour<UserDataRepository>.Instance.mustPlayEndAdv = false;
                    }
                    SceneManager.LoadScene(Scene.Adventure.ToString());
                    // BGM is stopped after the scene load is requested; Unity performs a non-async
                    // LoadScene on a later frame, so this line still runs.
                    SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.BGMStop(); // チュートリアルが終わるとき用
                }
                break;
            default:
                string dlgText = string.Empty;
                // Tutorial 4 always prompts, because the range 4 to below 5 holds only the integer
                // 4; any other value, such as 10, prompts only when no Patch string has been
                // saved.
                if( 4 <= SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial && SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 5)
                {
                    dlgText = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_DataDownload"), "308");
                }
                else if ( string.IsNullOrEmpty(PlayerPrefs.GetString( "Patch" )) == true )
                {
                    dlgText = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("DialogText_DataDownload"), "308");
                }

                if(string.IsNullOrEmpty(dlgText) == false)
                {
                    var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Confirm, new ConfirmDialogData()
                    {
                        text = dlgText
                    });

                    yield return dialog.WaitForDecide();
                    SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

                    // Declining reloads the title scene instead of opening the loading page.
                    if (dialog.decisionType == DecisionType.No)
                    {
                        SceneManager.LoadScene(Scene.Title.ToString());
                        yield break;
                    }
                }

                SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.Loading);
                break;

        }

        // Reached only when routing finished without an early exit, which lets another panel tap
        // start the chain again.
        isTask = false;
    }

    /// <summary>
    /// 画面表示時の処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnDisplayTask()
    {
        // Waits for Unity's splash screen to finish before the intro animation starts.
        yield return new WaitUntil(() => UnityEngine.Rendering.SplashScreen.isFinished);

        _anim.Play("top_begin_animation");
        // normalizedTime reaches 1 once the current state on layer 0 has played one full pass;
        // only then are the buttons enabled.
        yield return new WaitWhile(() => _anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f);

        this._isFinishedDisplayAnimation = true;
    }

    /// <summary>
    /// 初回に呼ばれる
    /// </summary>
    public override IEnumerator OnPreShow()
    {
        isTask = false;                                           // 終了しているフラグを戻しておく


        // サーバー疎通　メンテナンス
        var api = ObservableClient.Get<BuildResponse>("build");
        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return api;
        }
        

        // A failed build check throws ReturnTitleException instead of continuing with an unknown
        // server type.
        if (api.HasError)
            throw new ObservableClient.ReturnTitleException(api.Error.Message);

        // Builds 2, 5, 7 and 10 select develop, staging, examination and product; any other value
        // falls back to product, and staging uses the same app id as develop.
        switch (api.Result.Build)
        {
            case 2:
                // 開発
                Debug.Log( "開発に切り替え" );
                SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer = ApplicationSettings.ConnectServerType.Develop;
                PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID_DEVELOP";
                break;
            case 5:
                //ステージング
                Debug.Log( "ステージングに切り替え" );
                SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer = ApplicationSettings.ConnectServerType.Staging;
                PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID_DEVELOP";
                break;
            case 7:
                // 審査
                Debug.Log( "審査に切り替え" );
                SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer = ApplicationSettings.ConnectServerType.Examination;
                PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID_REVIEW";
                break;
            case 10:
                // 本番
                Debug.Log( "本番に切り替え" );
                SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer = ApplicationSettings.ConnectServerType.Product;
                PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID_PRODUCT";
                break;
            default:
                SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer = ApplicationSettings.ConnectServerType.Product;
                PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID_PRODUCT";
                break;
        }

        var agreement = PlayerPrefs.GetInt("prefix_playerprefs_agreement", 0);

        // Only users who have already accepted the terms log in here; the others log in inside
        // LoadingTask after they agree.
        if (agreement == 1)
        {
            //ログイン
            System.Exception err = null;
            yield return SingletonMonoBehaviour<UserDataRepository>.Instance.LoginTask(ex => err = ex);
            //エラーの場合は割愛
            if (err != null) { throw err; }//デバッグビルドの場合はスタックトレースによりLogを表示、製品ビルドの場合はそのままエラー処理
        }
        else
        {
            // The menu button is hidden for users who have not accepted the terms.
            _menu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 表示開始時の処理
    /// </summary>
    protected override void OnShowStart()
    {
        base.OnShowStart();
        _anim.gameObject.SetActive(true);

        // The localised format strings take the player id and the app version as their argument.
        _userId.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("TitlePage_Format_UserId"), SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId);
        _version.text = string.Format(SingletonMonoBehaviour<LangaugeManager>.Instance.LocalizeText("TitlePage_Format_Version"), Application.version);

        SingletonMonoBehaviour<PurchaseManager>.Instance.Initialize();

        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.BuiltInSoundInit();
        // Setting isInit here lets the panel click play its sound effect.
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.isInit = true;
    }

    /// <summary>
    /// 表示完了時の処理
    /// </summary>
    protected override void OnShowComplete()
    {
        base.OnShowComplete();
        // The intro animation starts only after the page transition completes, so the buttons stay
        // inactive during the transition.
        StartCoroutine(OnDisplayTask());
    }

    /// <summary>
    /// 非表示完了時の処理
    /// </summary>
    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        // The animator object is hidden here and reactivated in OnShowStart.
        _anim.gameObject.SetActive(false);
    }
}
