/*
 * Shows a titled dialog over which a UniWebView loads a given URL, and records an accept or cancel
 * choice. The title and URL arrive through SetReceivableData and are cached until OnShowStart
 * creates a new GameObject carrying the web view, laid out against _reference. Accept, cancel, the
 * back key and the web view's own close request all hide and destroy that web view component, then
 * ask UIManager to hide the dialog.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries the header text and page address for one showing of the dialog.
/// </summary>
public class AgreementWebViewDialogData : ReceivableDataBase
{
    public string title;
    public string url;
}

public class AgreementWebViewDialog : DialogPresenter, IBackButton, IDataReceiver
{
    [SerializeField]
    private Text _title;

    [SerializeField]
    private Button _cancel;

    [SerializeField]
    private Button _submit;

    [SerializeField]
    private RectTransform _reference;

    private AgreementWebViewDialogData _dataCache;

    /// <summary>
    /// Set only while a page is displayed and cleared after teardown, so a second hide request
    /// skips the web view steps.
    /// </summary>
    private UniWebView _webViewCache;

    private void Start()
    {
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);

        _submit.OnClickAsObservable().Subscribe(_ =>
        {
            if (_webViewCache != null)
            {
                _webViewCache.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
                DestroyImmediate(_webViewCache);
                _webViewCache = null;
            }
            UIManager.Instance.HideDialog();
            _decisionType = DecisionType.Yes;
        }).AddTo(gameObject);
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;

        if (_webViewCache != null)
        {
            _webViewCache.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            DestroyImmediate(_webViewCache);
            _webViewCache = null;
        }
        UIManager.Instance.HideDialog();
    }

    private void DisplayUrl(string title, string url)
    {
        _title.text = title;
        var webViewObject = new GameObject("UniWebView");
        _webViewCache = webViewObject.AddComponent<UniWebView>();
        _webViewCache.ReferenceRectTransform = _reference;
        _webViewCache.Load(url, false);
        _webViewCache.SetWindowUserResizeEnabled(true);
        // Sends a close request from inside the web view through the same cancel path.
        _webViewCache.OnShouldClose += (webView) =>
        {
            OnCancel();
            return true;
        };
        _webViewCache.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();
        // Relies on SetReceivableData having been given AgreementWebViewDialogData first;
        // otherwise _dataCache is null here.
        DisplayUrl(_dataCache.title, _dataCache.url);
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // The as cast yields null for any other data type.
        _dataCache = data as AgreementWebViewDialogData;
    }
}
