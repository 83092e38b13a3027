/*
 * Loads master data, sound data and asset bundles in turn, showing progress on a slider and a
 * percentage label. It then reports tutorial progress to the server if needed and moves on to the
 * home scene or a tutorial window. While loading, it shows a paged carousel of tip images with one
 * toggle per page. A five-second timer advances the page, and OnValueChange syncs the toggles and
 * restarts the timer. The timer handle is shared by OnValueChange, OnTipsTimer and LoadingTask,
 * which disposes it once loading is done.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingPage : PagePresenter
{

    [SerializeField]
    private Slider _slider;
    [SerializeField]
    private Text _loading;
    [SerializeField]
    private Text _progress;
    [SerializeField]
    private PagingView _pagingView;
    [SerializeField]
    private GameObject _pageToggle;
    [SerializeField]
    private GameObject _pageParent;
    [SerializeField]
    private GameObject _bg;
    [SerializeField]
    private List<Sprite> _tutorialTips;
    [SerializeField]
    private List<Sprite> _tips;

    /// <summary>
    /// Holds the tip sprites for this showing. It is rebuilt in OnShowComplete, and its Count sets
    /// how many pages and toggles are made.
    /// </summary>
    [HideInInspector]
    public List<Sprite> _tipsSprites;
    /// <summary>
    /// The pending auto-advance timer; it is replaced each time OnTipsTimer runs.
    /// </summary>
    IDisposable timer;
	/// <summary>
	/// Disposes the pending timer before starting a new one, so only one countdown runs. Only the
	/// toggle whose name matches the page is turned on: pageIndex 2 selects "PageElement2" and
	/// turns off the others.
	/// </summary>
	public void OnValueChange(ScrollRectPaging page)
    {
        if(timer != null)
        {
            timer.Dispose();
        }
        foreach (Transform child in _pageParent.transform)
        {
            child.GetComponent<Toggle>().isOn = child.name == string.Format("PageElement" + page.pageIndex) ? true : false;
        }
        OnTipsTimer();
    }

    /// <summary>
    /// Waits five seconds, then moves the paging view to its next page; AddTo ties the subscription
    /// to this component's lifetime.
    /// </summary>
    private void OnTipsTimer()
    {
        timer = Observable.Timer(TimeSpan.FromSeconds(5))
                            .Subscribe(l => {
                              _pagingView.NextPage();
                            }).AddTo(this);
    }

    /// <summary>
    /// ローディング
    /// </summary>
    /// <returns></returns>
    IEnumerator LoadingTask()
    {
        // Keeps the screen awake during loading; the Disposable below restores the system setting
        // when the using block exits.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        using (Disposable.Create(() => Screen.sleepTimeout = SleepTimeout.SystemSetting))
        {

            // The same progress object is passed to every loader, so each of them reports into
            // Report.
            UniRx.IProgress<float> progress = new UniRx.Progress<float>((float value) => { Report(value); });


            yield return SingletonMonoBehaviour<MasterDataRepository>.Instance.MasterDataLoadAll(progress);
            yield return SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.SoundDataLoadAll(progress);

            // Waits for the sound player's isInit flag, which OnShowComplete set to false before
            // starting this coroutine.
            yield return new WaitUntil(() => SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.isInit);
            yield return SingletonMonoBehaviour<AssetBundleManager>.Instance.Download(progress, false);

            // When the tutorial value is below 5, a tracking event is sent and 5 is posted.
            // CommonApi then replaces the local value with the server's; on error the value stays
            // as it was.
            if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 5)
            {
                AppsflyerSettings.OnTracking(AppsFlyerEventType.Tutorial_FirstDownload);
                //チュートリアルを終了したことをAPIにレポート
                yield return CommonApi(5);

            }
        }

        // Runs after the using block, so the normal sleep setting is back before the scene
        // changes. A value of 5 goes to the home scene only from the title scene and otherwise
        // opens the tutorial window with key "tutorial_002"; any other value goes straight to the
        // home scene.
        switch (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial)
        {
            case 5: SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial = 5;
                if (SceneManager.GetActiveScene().name == Scene.Title.ToString())
                {
                    SceneManager.LoadScene(Scene.Home.ToString());
                }
                else
                {
                    SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.TutorialWindow,false,new TutorialWindowPageData() { tutorialKey = "tutorial_002" });
                }
                break;
            default:
                SceneManager.LoadScene(Scene.Home.ToString());
                break;
        }
        if (timer != null)
        {
            timer.Dispose();
        }
    }

    /// <summary>
    /// チュートリアル完了報告api
    /// </summary>
    /// <param name="tutorialFlg"></param>
    /// <returns></returns>
    IEnumerator CommonApi(int tutorialFlg)
    {
        var data = new Dictionary<string, string>
                           {
                               {"tutorial",tutorialFlg.ToString()}
                           };

        var api = ObservableClient.Post<CommonResponse>("commons", data, false);
        using (GetGuardDisposable())
        {
            yield return api;
        }
        yield return ObservableClient.DialogHandler(api);
        if (api.HasError)
        {
            //エラー
            yield break;
        }

        //共有データの更新
        SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial = api.Result.Commons.Tutorial;
    }

    /// <summary>
    /// Maps a 0–1 progress value to the slider and a one-decimal percent label; for example, 0.456
    /// shows "45.6%".
    /// </summary>
    void Report(float value)
    {
        _slider.value = value;
        _progress.text = string.Format("{0:0.0}%", value * 100);
    }

    /// <summary>
    /// Resets the bar to an empty 0–1 range before OnShowComplete starts loading.
    /// </summary>
    protected override void OnShowStart()
    {
        base.OnShowStart();
        if (_bg != null)
        {
            _bg.SetActive(true);
        }
        _slider.value = 0;
        _slider.maxValue = 1;
        _progress.text = "0%";
    }

    protected override void OnHideComplete()
    {
        base.OnHideComplete();
        if (_bg != null)
        {
            _bg.SetActive(false);
        }
    }
    protected override void OnShowComplete()
    {
        base.OnShowComplete();
        //初期化
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.isInit = false;
        // isInit was just cleared, so the wait in LoadingTask needs a fresh initialisation.
        StartCoroutine(LoadingTask());
        // Below tutorial value 10, the tutorial tips come first in their set order, followed by
        // the shuffled regular tips. Otherwise only the regular tips are shown, shuffled. Ordering
        // by a new Guid per item gives a random order.
        if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.Tutorial < 10)
        {
            _tipsSprites = _tutorialTips.Concat(_tips.OrderBy(i => Guid.NewGuid())).ToList();
        }
        else
        {
            _tipsSprites = _tips;
            _tipsSprites = _tipsSprites.OrderBy(i => Guid.NewGuid()).ToList();
        }
        _pagingView.CreateElements(_tipsSprites.Count);
        //ページ
        for (int i = 0; i < _tipsSprites.Count; i++)
        {
            // Creates one toggle per tip, named "PageElement" plus its index so OnValueChange can
            // find it; the first starts on.
            GameObject obj = Instantiate(_pageToggle);
            obj.name = string.Format("PageElement" + i);
            obj.transform.SetParent(_pageParent.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.SetActive(true);

            if (i == 0)
            {
                obj.GetComponent<Toggle>().isOn = true;
            }
        }
    }
}
