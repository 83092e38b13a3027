/*
 * Dialog that shows either a web page or a piece of HTML in a UniWebView laid over a reference
 * area. The data passed in before showing decides which: a non-empty url is loaded directly.
 * Otherwise the title and body are written to a local HTML file, which is then loaded. Cancel, the
 * back button and the web view's own close request tear down the view and hide the dialog with a
 * No decision. Submit, when present, does the same with Yes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UniRx;
using System;

public class WebViewDialogData : ReceivableDataBase
{
    public string title;
    public string body;
    public string url;
}

public class WebViewDialog : DialogPresenter, IBackButton, IDataReceiver
{

    [SerializeField]
    Text _title;
    [SerializeField]
    Button _cancel;
    [SerializeField]
    Button _submit;

    [SerializeField]
    RectTransform _reference;

    WebViewDialogData _dataCache;

    /// <summary>
    /// DisplayUrl creates the view and its host object anew, and closing destroys them. A null
    /// _webViewCache means no view is showing.
    /// </summary>
    GameObject _webViewObjectCache;
    UniWebView _webViewCache;

    void Start()
    {
        _cancel.OnClickAsObservable().Subscribe(_ => OnCancel()).AddTo(gameObject);

        // The submit button is optional. Without one, every way of closing records No.
        if(_submit != null)
        {
            _submit.OnClickAsObservable().Subscribe(_ =>
            {
                if(_webViewCache != null)
                {
                    _webViewCache.Hide();
                    DestroyImmediate(_webViewObjectCache);
                    _webViewCache = null;
                }

                SingletonMonoBehaviour<UIManager>.Instance.HideDialog();

                _decisionType = DecisionType.Yes;
            }).AddTo(gameObject);
        }
    }

    private void OnCancel()
    {
        _decisionType = DecisionType.No;

        if(_webViewCache != null)
        {
            _webViewCache.Hide();
            DestroyImmediate(_webViewObjectCache);
             _webViewCache = null;
        }

        SingletonMonoBehaviour<UIManager>.Instance.HideDialog();
    }

    void DisplayHtml(string title, string body)
    {
        // The title and body are placed into the markup as given, so the body can carry its own
        // HTML tags.
        string html = $@"<!DOCTYPE html><head><meta charset = ""utf-8""/><title>{title}</title></head><body>{body}</body>";

        Debug.Log(html);

        // Each call overwrites the same index.html in persistent storage, because the writer is
        // opened without appending.
        var path = Application.persistentDataPath + "/index.html";
        try
        {
            using (var streamWriter = new System.IO.StreamWriter(path, false))
            {
                streamWriter.Write(html);
                streamWriter.Flush();
                streamWriter.Close();
            }
        }
        catch (Exception e)
        {
            // If the file cannot be written, the error is logged and no web view is created.
            Debug.Log(e.Message);
            return;
        }

        // The helper turns the file name into a URL the web view can load from persistent storage.
        string url = UniWebViewHelper.PersistentDataURLForPath("index.html");

        DisplayUrl(title, url);
    }

    void DisplayUrl(string title, string url)
    {
        _title.text = title;

        _webViewObjectCache = new GameObject("UniWebView");
        _webViewCache = _webViewObjectCache.AddComponent<UniWebView>();
        // The view's frame follows the _reference rect instead of filling the screen.
        _webViewCache.ReferenceRectTransform = _reference;
        _webViewCache.Load(url);
        _webViewCache.SetWindowUserResizeEnabled(true);
        // The dialog tears itself down through OnCancel, then returns true to let the web view
        // close.
        _webViewCache.OnShouldClose += (v) =>
        {
            OnCancel();
            return true;
        };
        _webViewCache.Show();
    }

    protected override void OnShowStart()
    {
        base.OnShowStart();

        // Expects SetReceivableData to have supplied a WebViewDialogData before the dialog is
        // shown.
        if(!string.IsNullOrEmpty(_dataCache.url))
            DisplayUrl(_dataCache.title, _dataCache.url);
        else
            DisplayHtml(_dataCache.title, _dataCache.body);
    }

    void IBackButton.OnBack()
    {
        OnCancel();
    }

    void IDataReceiver.SetReceivableData(ReceivableDataBase data)
    {
        // The as cast yields null for any other data type.
        _dataCache = data as WebViewDialogData;
    }
}
