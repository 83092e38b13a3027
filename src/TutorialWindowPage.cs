/*
 * Shows a paged tutorial window whose pages are the master-data rows that share one tutorial key.
 * The caller passes the key, an optional callback and an AdvEngine through SetReceivableData
 * before the page is shown. OnShowStart then filters the rows and resets paging, and either
 * displays the first page or, for keys that start with lesson, shows a title card first. Each page
 * sets its texts, balloon size, image and window layout, and OK advances to the next page or, on
 * the last one, runs the callback once and hides the page. The two-button buttons instead continue
 * the story or open the solo lesson, and both first post tutorial 10.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;
using Utage;

public class TutorialWindowPageData : ReceivableDataBase
{
    public string key;
    public string tutorialKey;
    public AdvEngine advEngine;
    public Action callback;
}

public class TutorialWindowPage : PagePresenter, IDataReceiver
{
    /// <summary>
    /// Values match the WindowType strings in master data and the TypeN children under MainWindow.
    /// </summary>
    private enum WindowType
    {
        ImageMain = 1,      // メインウィンドウ (画像, テキスト, ボタン)
        TextMain = 2,       // メインウィンドウ (テキスト, ボタン)
        TwoButton = 3,      // ボタンが2つ
    }

    [SerializeField]
    Image bg;
    [SerializeField]
    Button okButton;
    [SerializeField]
    Button nextStoryButton;
    [SerializeField]
    Button battleRuleButton;

    [SerializeField]
    private TutorialWindowUI tutorialUI; // ゲーム起動チュートリアルUI
    [SerializeField]
    private LessonTitleUI lessonUI;
    
    [SerializeField]
    GameObject mainWindow;
    [SerializeField]
    GameObject lessonTitle;
    [SerializeField]
    Button lessonTitleButton;

    string key;
    AdvEngine advEngine = null;
    Action callback = null;

    /// <summary>
    /// Numeric layout id of the current page, read by SetDispOkButton and used to find
    /// MainWindow/TypeN.
    /// </summary>
    int windowType = 0;                                 // ウィンド、タイプ

    MasterTutorialTextModel[] masterTutorialTexts;      // 全てのデータ
    int nowPage = 0;                                    // 現在何ページ目を表示中か
    int maxPage = 0;                                    // 全ページ数

    /// <summary>
    /// Compared with the small balloon text's preferred height to choose which balloon to show.
    /// </summary>
    const int balloonSmallTextHeight = 50;              // 小さいバルーンの最大テキストの高さ



    /// <summary>
    /// 開始時
    /// </summary>
    private void Start()
    {
        okButton.OnClickAsObservable().Subscribe(_ =>
        {
            // maxPage - 1 is the last index: with 3 pages, taps at nowPage 0 and 1 advance and the
            // tap at 2 ends; with no rows it is -1, so the first tap ends.
            if (nowPage >= maxPage - 1)
            {
                // 終了
                if (callback != null)
                {
                    callback();
                    // Cleared after the call so a repeated tap cannot run the callback twice.
                    callback = null;
                }

                SingletonMonoBehaviour<UIManager>.Instance.HidePage();
            }
            else
            {
                // 次ページへ
                nowPage++;
                // Hides the old page's layout object before Display shows the layout for the new
                // nowPage.
                SetDispWindowType(false);
                Display();
            }

        }).AddTo(gameObject);

        nextStoryButton.OnClickAsObservable().Subscribe(_ =>
        {
            StartCoroutine(OnNextStory());
        }).AddTo(gameObject);

        battleRuleButton.OnClickAsObservable().Subscribe(_ =>
        {
            StartCoroutine(OnBattleRule());
        }).AddTo(gameObject);

        // Dismisses the lesson title card and shows page 0.
        lessonTitleButton.OnClickAsObservable().Subscribe(_ =>
        {
            mainWindow.SetActive(true);
            lessonTitle.SetActive(false);
            Display();
        }).AddTo(gameObject);
    }

    /// <summary>
    /// チュートリアルの次へボタンタップ時処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnNextStory()
    {
        AppsflyerSettings.OnTracking(AppsFlyerEventType.Tutorial_Completion);
        var data = new System.Collections.Generic.Dictionary<string, string>();
        data.Add("tutorial", 10.ToString());

        var commonApi = ObservableClient.Post<DefaultResponse>("commons", data);

        using (GetGuardDisposable())
        {
            yield return commonApi;
        }

        SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial = 10;

        // クエストを開始する
        var mainStoryApi = ObservableClient.Get<QuestResponse>("story/main");
        yield return mainStoryApi;

        yield return ObservableClient.DialogHandler(mainStoryApi);

        if (mainStoryApi.HasError)
            yield break;

        SingletonMonoBehaviour<UserDataRepository>.Instance.quests = mainStoryApi.Result.Quests;
        UserQuestModel quest = SingletonMonoBehaviour<UserDataRepository>.Instance.quests.FirstOrDefault(x => x.QuestId == 2);
        SingletonMonoBehaviour<UserDataRepository>.Instance.SetQuestData(quest);

        var storyApi = ObservableClient.Get<QuestStartResponse>($"story/start/main/{ quest.QuestId }");

        using (SingletonMonoBehaviour<LoadingManager>.Instance.GetLoadingDisposable())
        {
            yield return storyApi;
        }

        yield return ObservableClient.DialogHandler(storyApi);

        if (storyApi.HasError)
            yield break;

        SingletonMonoBehaviour<UserDataRepository>.Instance.token = storyApi.Result.Quests.Token;

        // チュートリアル開始
        SceneManager.LoadScene(Scene.Adventure.ToString());
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.BGMStop(); // チュートリアルが終わるとき用

    }

    /// <summary>
    /// 戦闘ルール確認する時
    /// </summary>
    /// <returns></returns>
    private IEnumerator OnBattleRule()
    {
        AppsflyerSettings.OnTracking(AppsFlyerEventType.Tutorial_Completion);
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_02", true);

        var data = new System.Collections.Generic.Dictionary<string, string>();
        data.Add("tutorial", 10.ToString());

        var api = ObservableClient.Post<DefaultResponse>("commons", data);

        using (GetGuardDisposable())
        {
            yield return api;
        }

        SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial = 10;

        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloLesson); // チュートリアル クリア済みは
    }

    /// <summary>
    /// Order matters: SetInfo sets windowType, which SetDispOkButton and SetDispWindowType then
    /// read.
    /// </summary>
    private void Display()
    {
        SetInfo();
        SetDispOkButton();
        SetDispWindowType(true);
    }

    /// <summary>
    /// 現在ページのチュートリアルテキストをセット
    /// 1ページ分で必要なのは WindowType
    /// </summary>
    private void SetInfo()
    {
        // 表示するテキストをセット
        var masterTutorialText = masterTutorialTexts[nowPage];
        // On missing data the page hides itself and the rest of SetInfo is skipped.
        if (masterTutorialText == null)
        {
            // キーの指定が間違っているなどのエラー
            Debug.LogErrorFormat("Key = {0}.  No Data.", key);
            SingletonMonoBehaviour<UIManager>.Instance.HidePage();
            return;
        }


        switch (masterTutorialText.WindowType)
        {
            case "1":
                windowType = (int)WindowType.ImageMain;
                break;
            case "2":
                windowType = (int)WindowType.TextMain;
                break;
            case "3":
                windowType = (int)WindowType.TwoButton;
                break;
            default:
                // Other values are parsed directly, so "4" gives layout 4 and a lookup of Type4;
                // text that is not numeric makes int.Parse throw.
                windowType = int.Parse(masterTutorialText.WindowType);
                break;
        }

        tutorialUI.title.text = masterTutorialText.Title;
        tutorialUI.descriptionMain.text = masterTutorialText.DescriptionMain;
        tutorialUI.balloonTextSmall.text = masterTutorialText.DescriptionSub;
        tutorialUI.balloonText.text = masterTutorialText.DescriptionSub;

        // 小さいバルーン or 大きいバルーンを表示
        tutorialUI.balloonSmallObject.gameObject.SetActive(balloonSmallTextHeight < tutorialUI.balloonTextSmall.preferredHeight ? false : true);
        tutorialUI.balloonObject.gameObject.SetActive(balloonSmallTextHeight < tutorialUI.balloonTextSmall.preferredHeight ? true : false);

        var image = tutorialUI.imageObejct.GetComponent<Image>();
        // Subscribe starts the image load; nothing here waits for it to finish.
        SingletonMonoBehaviour<AssetLoader>.Instance.SetTextureAsObservable(masterTutorialText.ImagePath, ImageSize.UnSpecified, image).Subscribe();
    }

    /// <summary>
    /// OKボタンを切り替える
    /// </summary>
    private void SetDispOkButton()
    {
        switch (windowType)
        {
            // The two-button layout hides OK, so OK cannot advance or close that page.
            case (int)WindowType.TwoButton:
                okButton.transform.gameObject.SetActive(false);
                break;
            default:
                okButton.transform.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// ウィンドウ切り替えID
    /// </summary>
    private void SetDispWindowType(bool disp)
    {
        // Looks up MainWindow/Type1, Type2 and so on by the current windowType; a missing child is
        // ignored.
        Transform target = base.gameObject.transform.Find("MainWindow/Type" + windowType.ToString());
        GameObject go = target != null ? target.gameObject : null;
        if (go != null)
        {
            go.SetActive(disp);
        }
    }

    /// <summary>
    /// 表示開始時の処理
    /// </summary>
    protected override void OnShowStart()
    {
        base.OnShowStart();

        // The background image is shown only for the tutorial_002 key.
        bg.enabled = (key.Equals("tutorial_002"));

        // データのロード
        masterTutorialTexts = SingletonMonoBehaviour<MasterDataRepository>.Instance.master.MasterTutorialTexts.Where(x => key == x.TutorialKey).ToArray();

        nowPage = 0;
        maxPage = masterTutorialTexts.Length;

        // Lesson keys wait for the title button before Display runs, while other keys display page
        // 0 at once; the lesson title reads row 0, so such a key needs at least one row.
        if (key.StartsWith("lesson"))
        {
            mainWindow.SetActive(false);
            lessonTitle.SetActive(true);
            lessonUI.title.text = masterTutorialTexts[0].Title;
            tutorialUI.chara_Alice.SetActive(false);
            tutorialUI.chara_Jun.SetActive(true);
        }
        else
        {
            mainWindow.SetActive(true);
            lessonTitle.SetActive(false);
            tutorialUI.chara_Alice.SetActive(true);
            tutorialUI.chara_Jun.SetActive(false);
            Display();
        }
    }

    /// <summary>
    /// 非表示完了時の処理
    /// </summary>
    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        SetDispWindowType(false);

        if (advEngine != null)
        {
            // Re-enables input on the adventure engine passed in with the page data.
            advEngine.UiManager.IsInputTrig = true;
        }
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // Must run before OnShowStart, which reads key to load the pages.
        key = (data as TutorialWindowPageData).tutorialKey;
        callback = (data as TutorialWindowPageData).callback;
        advEngine = (data as TutorialWindowPageData).advEngine;
    }
}

/// <summary>
/// チュートリアル用のUI
/// </summary>
[Serializable]
public class TutorialWindowUI
{
    public Text title;
    public Text descriptionMain;
    public Text balloonTextSmall;
    public Text balloonText;
    public GameObject imageObejct;
    public GameObject balloonSmallObject;
    public GameObject balloonObject;
    public GameObject chara_Alice;
    public GameObject chara_Jun;
}

/// <summary>
/// ロビーからのチュートリアル用
/// チャプタータイトルのUI
/// </summary>
[Serializable]
public class LessonTitleUI
{
    public Text title;
}
