/*
 * General message dialog whose layout depends on the error code in the SingleDialogData it
 * receives. OnShowStart resets the update flag, then either writes the text into the main content
 * or, for the maintenance code, shows a Maintenance child with its own text and contact, news and
 * cancel buttons. Child objects are found by path under this transform and cached by
 * GetGameObject, which GetComponent<T> builds on. Cancel records a No decision and, after an
 * app-update message, first sends the user to the store URL.
 */
using System;
using System.Collections.Generic;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

// 受け取るデータ
public class SingleDialogData : ReceivableDataBase
{
    /// <summary>
    /// Escaped \n sequences in this text become real line breaks when shown.
    /// </summary>
    public string text;
    public int errorCode;
}

// データを受け取って表示するクラス
// IDataReceiverを継承する
public class SingleDialog : DialogPresenter, IBackButton, IDataReceiver
{
    /// <summary>
    /// Cache of child lookups by path. Only found objects are stored, so a missing path is searched
    /// again on every call.
    /// </summary>
    private Dictionary<string, GameObject> dicObject = new Dictionary<string, GameObject>();
    private Dictionary<string, Text> dicText = new Dictionary<string, Text>();
    private Dictionary<string, Button> dicButton = new Dictionary<string, Button>();

    // テキスト
    [SerializeField]
    private Text _content;

    //キャンセルボタン
    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private GameObject _webviewProto;

    /// <summary>
    /// Set by SetReceivableData and read in OnShowStart, so it must be set before the dialog is
    /// shown.
    /// </summary>
    private SingleDialogData _data;

    /// <summary>
    /// Recomputed on every show; true only for the app-update error code.
    /// </summary>
    private bool isUpdate;

    /// <summary>
    /// True once the maintenance buttons have their click handlers.
    /// </summary>
    private bool isMaintenanceBound;



    // 初期化
    private void Start()
    {
        // キャンセルボタン
        _cancel.OnClickAsObservable().Subscribe(_ => { OnCancel(); }).AddTo(gameObject);

    }

    // キャンセル
    private void OnCancel()
    {
        if (isUpdate)
        {
            // For the update error, cancel opens the store page before recording the decision;
            // this method does not hide the dialog itself.
            Application.OpenURL(Configs.GetStoreUrl);
        }
        // キャンセルを設定
        _decisionType = DecisionType.No;
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        var objName = string.Empty;
        GameObject g = null;

        isUpdate = false;

        // Example: for ERROR_CODE_MAINTENANCE with a Maintenance child present, the text goes into
        // Maintenance/mContentText and _content is left untouched. Without that child, the text
        // falls back to _content.
        switch (_data.errorCode)
        {
            case Const.ERROR_CODE_APP_UPDATE:
                isUpdate = true;
                _content.text = _data.text.Replace("\\n", "\n");
                objName = "Maintenance";
                g = GetGameObject(objName);
                if (g != null)
                {
                    g.SetActive(false);
                }
                break;
            case Const.ERROR_CODE_MAINTENANCE:
                objName = "Maintenance";
                g = GetGameObject(objName);
                if (g != null)
                {
                    g.SetActive(true);
                    var textName = "Maintenance/mContentText";
                    // Uses this class's GetComponent<T>(string), which gives null when the path is
                    // missing.
                    var contentText = GetComponent<Text>(textName);
                    contentText.text = _data.text.Replace("\\n", "\n");
                    // These subscriptions are added on the first show only, so each button keeps
                    // a single handler.
                    if (!isMaintenanceBound)
                    {
                        isMaintenanceBound = true;
                        GetGameObject("Maintenance/mContact").GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
                        {
                            var deviceModel = SystemInfo.deviceModel;
                            // Player id, app version, device model and OS are inserted as plain
                            // format arguments, without escaping.
                            var url = string.Format("http://support.example/webview/support/?user_id={0}&app_version={1}&device_model={2}&os={3}",
                                SingletonMonoBehaviour<UserDataRepository>.Instance.common.PlayerId, Application.version, deviceModel, SystemInfo.operatingSystem);
                            OpenWebView(url);
                        }).AddTo(gameObject);
                        GetGameObject("Maintenance/mNews").GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
                        {
                            // Opens the notification list for the Information category.
                            SingletonMonoBehaviour<UIManager>.Instance.ShowDialog(Dialog.Notification, new NotificationDialogData() { categoty = NotificationDialog.Category.Information }, true);
                        }).AddTo(gameObject);
                        GetGameObject("Maintenance/mCancel").GetComponent<Button>().OnClickAsObservable().Subscribe(_ =>
                        {
                            OnCancel();
                        }).AddTo(gameObject);
                    }
                }
                else
                {
                    _content.text = _data.text.Replace("\\n", "\n");
                }
                break;
            // Every other code shows the text in _content and hides the Maintenance child if it
            // exists.
            default:
                _content.text = _data.text.Replace("\\n", "\n");
                objName = "Maintenance";
                g = GetGameObject(objName);
                if (g != null)
                {
                    g.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// いったん共通利用する
    /// </summary>
    /// <param name="url"></param>
    private void OpenWebView(string url)
    {
        // Each call creates a new web view instance from the prefab.
        var go = Instantiate (_webviewProto);
        var webView = go.GetComponentInChildren<UniWebView> ();
        // The guard is held until the web view closes. The close handler destroys the instance,
        // disposes the guard and returns true to allow the close.
        var guard = GetGuardDisposable ();
        webView.OnShouldClose += view => {
            Destroy(go);
            guard.Dispose();
            return true;
        };
        webView.Load (url);
        webView.Show ();
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    // データ引き渡し関数
    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        _data = data as SingleDialogData;
    }

    public T GetComponent<T>(string _key)
    {
        // A missing path gives default(T), which is null for component types.
        GameObject obj = GetGameObject(_key);
        if (obj != null)
        {
            return obj.GetComponent<T>();
        }
        return default(T);
    }

    public GameObject GetGameObject(string _key)
    {
        GameObject goCache = null;
        if (!dicObject.TryGetValue(_key, out goCache))
        {
            // transform.Find takes a slash-separated path relative to this dialog, such as
            // Maintenance/mContact.
            Transform tr = transform.Find(_key);
            if (tr != null)
            {
                goCache = tr.gameObject;
                dicObject[_key] = goCache;
            }
        }
        return goCache;
    }

}
