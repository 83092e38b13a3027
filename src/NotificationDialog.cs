/*
 * Lists server notices of one category in an infinite scroll and remembers which notices have been
 * opened. The category arrives through SetReceivableData before the dialog is shown. OnShowStart
 * then runs DisplayTask, which builds a query with GetNotificationUri, fetches it with BestHTTP,
 * stores the priority-sorted result in UserDataRepository and sizes the scroll to it. The fetch
 * runs only on the first show after a cancel: isRefresh is cleared once the fetch starts and set
 * again by OnCancel. Opened notice ids are kept in PlayerPrefs as JSON; Start loads them, and
 * DisplayHtml appends to them and opens the notice body in the web view dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 受け取るデータ
public class NotificationDialogData : ReceivableDataBase
{
    /// <summary>
    /// Copied into _categoryCache and sent as the query's category value.
    /// </summary>
    public int categoty;
}

// データを受け取って表示するクラス
// IDataReceiverを継承する
public class NotificationDialog : DialogPresenter, IBackButton, IDataReceiver
{
    // キャンセルボタン
    [SerializeField]
    private Button _cancel;
    [SerializeField]
    private InfiniteScrollEx _scroll;
    [SerializeField]
    private GameObject _webViewCanvasProto;
    [SerializeField]
    private VerticalLayoutGroup _verticalLayoutGroup;
    /// <summary>
    /// Ids of notices already opened, persisted under the OpenNewsID PlayerPrefs key.
    /// </summary>
    public List<int> idList = new List<int>();

    /// <summary>
    /// Set by SetReceivableData and read by DisplayTask, so the data must arrive before the dialog
    /// is shown.
    /// </summary>
    private int _categoryCache;

    // 初期化
    private void Start()
    {
        // An empty or missing key means nothing has been opened yet, so the list starts empty
        // instead of parsing an empty string.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("OpenNewsID", string.Empty)))
        {
            idList = new List<int>();
        }
        else
        {
            idList = JsonUtility.FromJson<NewsList>(PlayerPrefs.GetString("OpenNewsID", string.Empty)).IdList;
        }
        // キャンセルボタン
        _cancel.OnClickAsObservable().Subscribe(_ => { OnCancel(); }).AddTo(gameObject);
    }

    // キャンセル
    private void OnCancel()
    {
        // Marks the list stale so the next show fetches it again.
        isRefresh = true;
        SingletonMonoBehaviour<LoadingManager>.Instance.CancelInvoke();
        // キャンセルを設定
        _decisionType = DecisionType.No;
        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }


    [Serializable]
    public class NotificationResponse
    {
        public List<NotificationModel> list;
    }

    [Serializable]
    public class NotificationModel
    {
        public string start_datetime;
        public int template_flg;
        public string status;
        public string end_datetime;
        public string priority;
        public string note;
        public string platform;
        public string vin;
        public string category;
        public int delete_flg;
        public int id;
        public string custom_field;
        public string title;
        public string body;
        public string update_date;
    }

    public static class Category
    {
        public const int Information = 0;
    }

    /// <summary>
    /// Starts true so the very first show fetches; OnShowStart clears it and OnCancel sets it
    /// again.
    /// </summary>
    private bool isRefresh = true;
    public static string GetNotificationUri(string category, bool idOnly = false)
    {
        // Parameters are joined in insertion order with no escaping, so values such as category
        // are sent exactly as given.
        var args = new Dictionary<string, string>
        {
            { "dete_limit", "1" },
            { "table_name", "revolve_tron" },
            { "platform", GetPlatform() },
            { "category", category }
        };
        // statusは閉局中は「1」、運用中は「2」
        switch (SingletonMonoBehaviour<ApplicationSettings>.Instance.ConnectServer)
        {
            case ApplicationSettings.ConnectServerType.Examination:
            case ApplicationSettings.ConnectServerType.Product:
                args.Add("status", "1");
                break;
            case ApplicationSettings.ConnectServerType.Develop:
            case ApplicationSettings.ConnectServerType.Staging:
            default:
                args.Add("status", "2");
                break;
        }
        args.Add("is_note", "1");
        // With idOnly set, the query asks for the id column only; DisplayTask always passes false.
        if (idOnly)
        {
            args.Add("columns", "id");
        }
        // Example: category 0, idOnly false, on a Product build gives
        // dete_limit=1&table_name=revolve_tron&platform=2&category=0&status=1&is_note=1.
        var queryString = string.Join("&", args.Select(x => string.Format("{0}={1}", x.Key, x.Value)).ToArray());

        var url = "https://notifications.example/prod?" + queryString;
        return url;
    }

    private static string GetPlatform()
    {
        return "2";
    }

    private IEnumerator DisplayTask()
    {
        // The callback runs when the request ends. Only a Finished state with a status below 400
        // replaces displayingNotifications; errors, timeouts and aborts keep whatever list was
        // stored before.
        BestHTTP.HTTPRequest www = new BestHTTP.HTTPRequest(new Uri(GetNotificationUri(_categoryCache.ToString(), false)),
                                                       (request, response) => {
                                                           // 最新取得に成功したら
                                                           switch (request.State)
                                                           {
                                                               case BestHTTP.HTTPRequestStates.Finished:
                                                                   if (response.StatusCode < 400)
                                                                   {
                                                                       // JsonUtility cannot parse a top-level JSON array,
                                                                       // so the raw array body is wrapped as the value of
                                                                       // list to match NotificationResponse.
                                                                       string jsonTemp = "{ \"list\": " + response.DataAsText + " }";
                                                                       SingletonMonoBehaviour<UserDataRepository>.Instance.displayingNotifications = JsonUtility.FromJson<NotificationResponse>(jsonTemp);
                                                                       // priority is a string, so the descending sort uses
                                                                       // text order, not numeric order: "9" ranks above
                                                                       // "10".
                                                                       SingletonMonoBehaviour<UserDataRepository>.Instance.displayingNotifications.list = SingletonMonoBehaviour<UserDataRepository>.Instance.displayingNotifications.list.OrderByDescending(x => x.priority).ToList();
                                                                   }
                                                                   break;
                                                           }
                                                       });
        www.Send();
        // Yielding the request waits for it to finish before the scroll is rebuilt.
        yield return www;

        _scroll.RefreshItems(SingletonMonoBehaviour<UserDataRepository>.Instance.displayingNotifications.list.Count);
        _scroll.ResetNormalizedPosition();
        // The layout group is switched off for one frame and back on, so it recalculates after the
        // scroll items have been rebuilt.
        _verticalLayoutGroup.enabled = false;
        yield return new WaitForEndOfFrame();
        _verticalLayoutGroup.enabled = true;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        if (isRefresh)
        {
            StartCoroutine(DisplayTask());
            isRefresh = false;
        }
    }

    protected override void OnHideStart()
    {
        base.OnHideStart();
        // Empties the scroll on hide; rows are rebuilt only in DisplayTask.
        _scroll.RefreshItems(0);
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    // データ引き渡し関数
    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // Expects a NotificationDialogData; only the category is kept here, and it is used at show
        // time.
        _categoryCache = (data as NotificationDialogData).categoty;
    }

    public void DisplayHtml(NotificationModel model)
    {
        // Each notice id is stored once, and the whole list is rewritten to PlayerPrefs whenever a
        // new id is added.
        if (!idList.Contains(model.id))
        {
            idList.Add(model.id);
            NewsList nl = new NewsList();
            nl.IdList = idList;
            PlayerPrefs.SetString("OpenNewsID", JsonUtility.ToJson(nl));
        }
        // The web view dialog opens every time, whether or not the id was new.
        SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.WebView, new WebViewDialogData() { title = model.title, body = model.body }, false);
    }
}
