using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;
using Unity.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using BestHTTP;

public class HomePage : PagePresenter
{
  [SerializeField] private Button _notice = null;
  [SerializeField] private Button _present = null;
  [SerializeField] private Button _friend = null;
  [SerializeField] private Button _solo = null;
  [SerializeField] private Button _mission = null;
  [SerializeField] private Button _multi = null;
  [SerializeField] private Button _debug = null;
  [SerializeField] private Text _presentNum = null;
  [SerializeField] private Text _newsNum = null;
  [SerializeField] private Text _missionNum = null;
  [SerializeField] private UI_ToggleOneButton _fullScreen = null;
  [SerializeField] private UI_FullScreenHelperBase[] _fullScreenComponents = null;
  [SerializeField] private UI_SpriteSwitch _spriteSwitch = null;
  [SerializeField] private PagingView _pagingView = null;
  [SerializeField] private GameObject _pageToggle = null;
  [SerializeField] private GameObject _pageParent = null;
  [SerializeField] private GameObject _notifyProto = null;
  [SerializeField] private GameObject _notifyParent = null;

  // デモ実装用
  [SerializeField] bool isDemo;

  private UserHomeModel homeModel = new UserHomeModel();
  public UserBannerModel[] model;
  List<int> newsIdList = new List<int>();
  IDisposable timer;
  DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);

  #region UnityEvent
  void Start()
  {
    _notice.OnClickAsObservable().Subscribe(_ =>
    {
      StartCoroutine(OpenNews());
    }).AddTo(gameObject);

    _present.OnClickAsObservable().Subscribe(_ =>
    {
      SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.PresentBox);
    }).AddTo(gameObject);

    _solo.OnClickAsObservable().Subscribe(_ =>
    {
      SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.SoloTop);
    }).AddTo(gameObject);

    _friend.OnClickAsObservable().Subscribe(_ =>
    {
      SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.FriendTop);
    }).AddTo(gameObject);

    _mission.OnClickAsObservable().Subscribe(_ =>
    {
      // ミッションページに遷移する際はミッションの既読情報をリセット
      PlayerPrefs.DeleteKey("LastMissionID");
      SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.Mission);
    }).AddTo(gameObject);

    _multi.OnClickAsObservable().Subscribe(_ =>
    {
      // Multiplayer opens only from user level 5; OnShowStart also disables the button below that
      // level.
      if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetUserLevelMaster().Level >= 5)
        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MultiTop);
    }).AddTo(gameObject);

    _fullScreen.OnToggleChanged = new UnityEngine.Events.UnityAction<bool>((bool arg0) =>
       {
         StartCoroutine(OnFullScreenTask(arg0));
       });

    _debug.OnClickAsObservable().Subscribe(_ =>
    {
      SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Debug);
    }).AddTo(gameObject);
  }

  System.Collections.IEnumerator DisplayModelTask(string inCharName, int inPartnerID)
  {
    var task = Observable.FromCoroutine<string>((observer, cancellationToken) => L2DDraw.Instance.Load(inCharName, inPartnerID, observer, cancellationToken))
        .StartAsCoroutine();

    yield return task;
  }

  System.Collections.IEnumerator OnFullScreenTask(bool enable)
  {
    // Holds the guard until every panel animation has finished.
    using (GetGuardDisposable())
    {
      Sequence fullScreenSequence = null;
      foreach (var f in _fullScreenComponents)
      {
        // With enable false the forward sequences play; with enable true the rewind sequences
        // play. The first tween starts the sequence and the rest are joined to run at the same
        // time. With no components the sequence stays null.
        Tween f_sequence = !enable ? f.GetSequence() : f.GetSequenceRewind();

        if (fullScreenSequence == null)
          fullScreenSequence = DOTween.Sequence().Append(f_sequence);
        else
          fullScreenSequence.Join(f_sequence);
      }

      yield return fullScreenSequence.WaitForCompletion();
    }
  }

  /// <summary>
  /// Each page change restarts the 5 second auto-advance, so a manual swipe gets the full interval
  /// before the banner moves on.
  /// </summary>
  public void OnValueChange(ScrollRectPaging page)
  {
    // 表示変更の度にタイマー更新
    timer?.Dispose();

    foreach (Transform child in _pageParent.transform)
    {
      child.GetComponent<Toggle>().isOn = child.name == string.Format("PageElement" + page.pageIndex) ? true : false;
    }

    OnBannerTimer();
  }

  void OnBannerTimer()
  {
    timer = Observable.Timer(TimeSpan.FromSeconds(5.0f))
    .Subscribe(l =>
    {
      _pagingView.NextPage();
    }).AddTo(this);
  }

  private void DisplayBanner()
  {
    // 表示対象のバナーを抽出
    model = homeModel.Banner.Where(b =>
         GetUnixTime(DateTime.Parse(b.StartDateTime)) <= GetUnixTime(DateTime.Now)
      && GetUnixTime(DateTime.Parse(b.EndDateTime)) > GetUnixTime(DateTime.Now)
    ).OrderBy(x => x.Priority).ToArray();

    // The toggles are named PageElement plus index so OnValueChange can match them against
    // page.pageIndex.
    _pagingView.CreateElements(model.Length);
      
    foreach (Transform child in _pageParent.transform)
      Destroy(child.gameObject);

    for (int i = 0; i < model.Length; i++)
    {
      var pageToggle = Instantiate(_pageToggle);
      pageToggle.name = string.Format("PageElement" + i);
      pageToggle.transform.SetParent(_pageParent.transform);
      pageToggle.transform.localScale = Vector3.one;
      pageToggle.transform.localPosition = Vector3.zero;
      pageToggle.SetActive(true);

      if (i == 0)
        pageToggle.GetComponent<Toggle>().isOn = true;
    }

  }

  IEnumerator DisplayNofity()
  {
    List<GameObject> listObject = new List<GameObject>();

    // 初回のマルチ拡張
    int firstOpen = PlayerPrefs.GetInt("MultiFirstOpen",  0);
    // The multiplayer notice is shown once per device: the flag is stored before the notice is
    // built.
    if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetUserLevelMaster().Level >= 5 && firstOpen == 0)
    {
      PlayerPrefs.SetInt("MultiFirstOpen", 1);
      PlayerPrefs.Save();

      var notify = Instantiate();
      notify.GetComponentInChildren<Button>().gameObject.SetActive(false);
      notify.GetComponentInChildren<Text>().text = LangaugeManager.Instance.LocalizeText("Home_NotifyMultiText");
      listObject.Add(notify);

    }

    // ミッション受領
    NewsStoryIdList missionList = JsonUtility.FromJson<NewsStoryIdList>(PlayerPrefs.GetString("LastMissionID"));
    bool isMission = false;
    // No stored record of seen missions: notify only if there are new missions at all.
    if (missionList == null)
    {
      // 開放時は空リスト
      if (homeModel.NewMission.Length == 0)
      {
        isMission = false;
      }
      else
      {
        isMission = true;
      }
    }
    else
    {
      foreach (var m in homeModel.NewMission)
      {
        if (!missionList.IdList.Contains(m))
        {
          isMission = true;
          break;
        }
      }
    }

    // Saves the current mission ids as seen so the same set is not announced again; pressing the
    // mission button deletes this key.
    if (isMission)
    {
      // ミッションが変更された場合、ミッションの既読情報をリセット
      NewsStoryIdList mission = new NewsStoryIdList();
      mission.IdList = homeModel.NewMission;
      PlayerPrefs.SetString("LastMissionID", JsonUtility.ToJson(mission));
      PlayerPrefs.Save();

      var notify = Instantiate();
      notify.GetComponentInChildren<Button>().gameObject.SetActive(false);
      notify.GetComponentInChildren<Text>().text = LangaugeManager.Instance.LocalizeText("Home_NotifyMissionText");
      listObject.Add(notify);

    }

    // フレンド掛かってきた
    if (homeModel.FriendCall >= 1)
    {
      var notify = Instantiate();
      var button = notify.GetComponentInChildren<Button>();
      button.OnClickAsObservable().Subscribe(_ =>
      {
        MultiRoomPageData data = new MultiRoomPageData();
        data.displayType = MultiRoomPage.DisplayType.Friend;
        SingletonMonoBehaviour<UIManager>.Instance.ShowPage(Page.MultiRoom, true, data);
      }).AddTo(this.gameObject);
      button.gameObject.SetActive(true);

      notify.GetComponentInChildren<Text>().text = LangaugeManager.Instance.LocalizeText("Home_NotifyButtleText");
      listObject.Add(notify);
    }

    // ソロ新規開放
    NewsStoryIdList soloList = JsonUtility.FromJson<NewsStoryIdList>(PlayerPrefs.GetString("LastSoloStories"));
    bool isSolo = false;
    // Unlike missions, no stored record always notifies, even if the list of new stories is empty.
    if (soloList == null)
      isSolo = true;
    else
    {
      foreach (var m in homeModel.SoloNewStories)
      {
        if (!soloList.IdList.Contains(m))
        {
          isSolo = true;
          break;
        }
      }
    }

    if (isSolo)
    {
      NewsStoryIdList soloStories = new NewsStoryIdList();
      soloStories.IdList = homeModel.SoloNewStories;
      PlayerPrefs.SetString("LastSoloStories", JsonUtility.ToJson(soloStories));
      PlayerPrefs.Save();

      var notify = Instantiate();
      notify.GetComponentInChildren<Button>().gameObject.SetActive(false);
      notify.GetComponentInChildren<Text>().text = LangaugeManager.Instance.LocalizeText("Home_NotifySoloText");
      listObject.Add(notify);

    }

    NewsStoryIdList partnerList = JsonUtility.FromJson<NewsStoryIdList>(PlayerPrefs.GetString("LastPartnerStories"));
    bool isPartner = false;
    if (partnerList == null)
    {
      isPartner = true;
    }
    else
    {
      foreach (var m in homeModel.PartnerNewStories)
      {
        if (!partnerList.IdList.Contains(m))
        {
          isPartner = true;
          break;
        }
      }
    }

    if (isPartner)
    {
      NewsStoryIdList partnerStories = new NewsStoryIdList();
      partnerStories.IdList = homeModel.PartnerNewStories;
      PlayerPrefs.SetString("LastPartnerStories", JsonUtility.ToJson(partnerStories));
      PlayerPrefs.Save();

      var notify = Instantiate();
      notify.GetComponentInChildren<Button>().gameObject.SetActive(false);
      notify.GetComponentInChildren<Text>().text = LangaugeManager.Instance.LocalizeText("Home_NotifyPartnerText");
      listObject.Add(notify);

    }

    // リスト順に通知処理
    int displayCount = 0;
    for (int i = 0; i < listObject.Count; i++)
    {
      bool isWait = true;
      // At most two notices are on screen at once; the next waits until an earlier one has slid
      // out and decremented displayCount.
      yield return new WaitWhile(() => displayCount >= 2);
      displayCount++;

      //2つ目以降は、リストを上部に上昇させる
      if (listObject.Count >= 2 && displayCount >= 2)
      {
        isWait = true;
        var prevseq = DOTween.Sequence()
        .Append(listObject[i - 1].transform.DOLocalMoveY(0.0f, 0.3f).SetEase(Ease.Linear))
        .OnComplete(() =>
        {
          isWait = false;
        });

        yield return new WaitWhile(() => isWait);
      }

      //登場シーケンス
      {
        // Copies i so the completion callbacks, which run after the loop has advanced, still refer
        // to this notice.
        var index = i;

        // The notice slides in to x 0, stays 4 seconds, slides back out to x 400 and is destroyed.
        // isWait clears when the slide-in ends, so the loop can move on while this notice is still
        // visible.
        var entrySeq = DOTween.Sequence()
        .Append(listObject[index].transform.DOLocalMoveX(0.0f, 0.3f).SetEase(Ease.Linear))
        .OnComplete(() =>
        {
          isWait = false;
          var seq = DOTween.Sequence()
          .AppendInterval(4f)
          .Append(listObject[index].transform.DOLocalMoveX(400f, 0.3f).SetEase(Ease.Linear))
          .OnComplete(() =>
          {
            listObject[index].SetActive(false);
            GameObject.Destroy(listObject[index]);

            // 表示件数減算
            displayCount--;
          });
        });
      }

      yield return new WaitWhile(() => isWait);
    }
  }

  GameObject Instantiate()
  {
    var obj = GameObject.Instantiate(_notifyProto);
    obj.transform.SetParent(_notifyParent.transform);
    obj.transform.localScale = Vector3.one;
    // Notices start off-screen to the right at x 400 and 100 units down, and DisplayNofity slides
    // them in from there.
    obj.transform.localPosition = new Vector3(400, -100, 0);
    obj.SetActive(true);

    return obj;
  }
  #endregion

  #region UniTransition
  public override System.Collections.IEnumerator OnPreShow()
  {
    // In demo mode no home request is sent and the badges keep their scene values.
    if (!isDemo)
    {
      var homeApi = ObservableClient.Get<HomeResponse>("home", true);
      yield return homeApi;

      homeModel = homeApi.Result.home;
      _presentNum.text = homeModel.UnopenPresents.ToString();
      _presentNum.transform.parent.gameObject.SetActive(homeModel.UnopenPresents > 0);

      // The mission badge counts new missions plus missions with rewards waiting.
      int count = homeModel.NewMission.Length + homeModel.RewardMission.Length;
      _missionNum.text = string.Format("{" + 0 + "}", count);
      _missionNum.transform.parent.gameObject.SetActive(count > 0);
    }
  }

  IEnumerator OpenNews()
  {
    var data = new NotificationDialogData();
    data.categoty = NotificationDialog.Category.Information;
    var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Notification, data);
    yield return dialog.WaitForDecide();

    RefreshNewsBadge();
  }

  IEnumerator OnOpenNews()
  {
    bool isOpen = false;

    // 本日4:00を超えるまでなら、最後のお知らせ日時情報を取得し
    int lastOpenTime = PlayerPrefs.GetInt("OpenNewsTime",0 );
    DateTime lastDateTime = GetDateTime(lastOpenTime);
    int lastHour = int.Parse(lastDateTime.ToString("HH"));

    DateTime nowDateTime = System.DateTime.Now;
    int nowHour = int.Parse(nowDateTime.ToString("HH"));

    // The dialog opens at most once per 4 a.m. boundary: on the same calendar day only if the last
    // open was before 4 and now is 4 or later; on a different day only once it is 4 or later. With
    // no stored time the value is 0, the epoch day, so the first open after 4 a.m. counts.
    if (lastDateTime.ToString("yyyy/MM/dd").Equals(nowDateTime.ToString("yyyy/MM/dd")))
    {
      if (nowHour >= 4 && lastHour < 4)
      {
        // Stored as int seconds since 1970, so the cast is valid only while that count fits in an
        // int.
        PlayerPrefs.SetInt("OpenNewsTime", (int)GetUnixTime(nowDateTime));
        PlayerPrefs.Save();
        isOpen = true;
      }
    }
    else if (nowHour >= 4)
    {
      PlayerPrefs.SetInt("OpenNewsTime", (int)GetUnixTime(nowDateTime));
      PlayerPrefs.Save();
      isOpen = true;
    }

    string listJson = PlayerPrefs.GetString("LastNewsList", string.Empty);
    NewsList newsObj = new NewsList();
    newsObj.IdList = newsIdList;
    // A changed news id list opens the dialog regardless of the time check. An empty stored string
    // means no earlier list, which does not count as a change.
    if (!string.IsNullOrEmpty(listJson))
    {
      List<int> lastNewsIdList = JsonUtility.FromJson<NewsList>(listJson).IdList;
      if (!newsIdList.SequenceEqual(lastNewsIdList))
      {
        isOpen = true;
      }
    }
    // The current list is saved every time, so the same list does not force the dialog open again.
    PlayerPrefs.SetString("LastNewsList", JsonUtility.ToJson(newsObj));
    PlayerPrefs.Save();

    if (isOpen)
    {
      var data = new NotificationDialogData();
      data.categoty = NotificationDialog.Category.Information;
      var dialog = SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Notification, data);
      yield return dialog.WaitForDecide();
    }

    // 通知表示
    StartCoroutine(DisplayNofity());
  }

  private void RefreshNewsBadge()
  {
    List<int> idList = new List<int>();
    if (!string.IsNullOrEmpty(PlayerPrefs.GetString("OpenNewsID", string.Empty)))
    {
      idList = JsonUtility.FromJson<NewsList>(PlayerPrefs.GetString("OpenNewsID", string.Empty)).IdList;
    }

    // Counts news ids not yet recorded as opened, each distinct id once. For example, newsIdList
    // 3, 5, 5, 7 with opened 5 gives a badge of 2.
    System.Collections.ArrayList unopenedNewsIds = new System.Collections.ArrayList(newsIdList.Count);
    foreach (int item in newsIdList)
    {
      if (0 > System.Array.IndexOf(idList.ToArray(), item))
      {
        if (unopenedNewsIds.Contains(item) == false)
        {
          unopenedNewsIds.Add(item);
        }
      }
    }
    _newsNum.text = unopenedNewsIds.Count.ToString();
    _newsNum.transform.parent.gameObject.SetActive(unopenedNewsIds.Count > 0);
  }

  public override System.Collections.IEnumerator OnShowAwake()
  {
    SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayBgm("BGM_02", true);
    yield return DisplayModelTask(SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetCostumeMaster().Live2dPath, SingletonMonoBehaviour<UserDataRepository>.Instance.common.PartnerId);
  }

  protected override void OnShowStart()
  {
    base.OnShowStart();
    SingletonMonoBehaviour<L2DCrossFade>.Instance.CrossFadeDirect(true);
    SingletonMonoBehaviour<L2DDraw>.Instance.SetActiveUguiClickSender(true);

    if (SingletonMonoBehaviour<UserDataRepository>.Instance.common.GetUserLevelMaster().Level >= 5)
    {
      _spriteSwitch.Change(0);
      _multi.enabled = true;
    }
    else
    {
      _spriteSwitch.Change(1);
      _multi.enabled = false;
    }

    DisplayBanner();

    //ニュースがあるかどうかは、おしらせAPIを呼ぶかどうかで分かるはずだが、APIに何かしらの問題があった場合
    //ステータスを確認できず、VSセンターを案内できない可能性がある。
    //というわけで、外部にあるニュースに直接アクセスする事にします。
    StartCoroutine(GetNews());

    // 開発、検証はデバッグメニューを有効
    if (SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer == ApplicationSettings.ConnectServerType.Develop ||
      SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer == ApplicationSettings.ConnectServerType.Staging)
      _debug.gameObject.SetActive(true);
    else
      _debug.gameObject.SetActive(false);
  }

  protected override void OnShowComplete()
  {
    base.OnShowComplete();
    SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
  }

  /// <summary>
  /// ふつうの掲示板からニュースを取ってくる
  /// </summary>
  IEnumerator GetNews()
  {
    HTTPRequest www = new HTTPRequest(new Uri(NotificationDialog.GetNotificationUri("0", true)), (request, response) =>
    {
      switch (request.State)
      {
        // Ok
        case HTTPRequestStates.Finished:
          if (response.StatusCode < 400)
          {
            try
            {
              //リストの中にあるIDをすべて集め
              string begin = "{ \"list\": " + response.DataAsText + " }";
              // A parse failure is only logged; the badge and the news dialog then stay as they
              // were.
              newsIdList = JsonUtility.FromJson<NotificationDialog.NotificationResponse>(begin).list.Select(n => n.id).ToList();

              //バッジを更新
              RefreshNewsBadge();

              //ポップアップを処理する
              StartCoroutine(OnOpenNews());
            }
            catch (System.Exception e)
            {
              Debug.Log(e);
            }
          }
          break;
      }
    });
    www.Send();
    yield return www;
  }

  protected override void OnHideStart()
  {
    base.OnHideStart();
    SingletonMonoBehaviour<L2DCrossFade>.Instance.CrossFadeDirect(false);
    SingletonMonoBehaviour<L2DDraw>.Instance.SetActiveUguiClickSender(false);

    // Stops the banner auto-advance and removes notices so none carry over to the next visit.
    timer?.Dispose();
  
  // 通知の削除
    foreach (Transform child in _notifyParent.transform)
      GameObject.Destroy(child.gameObject);
  }

  #endregion

  #region UnixTime
  long GetUnixTime(DateTime dateTime)
  {
    return (long)(dateTime - UnixEpoch).TotalSeconds;
  }

  DateTime GetDateTime(long unixTime)
  {
    return UnixEpoch.AddSeconds(unixTime);
  }
  #endregion
}
