// Stand-in for UniWebView 3.x, which is not available here: a plain stand-in with no native web view;
// it keeps the loaded URL and whether it is shown, and Close() acts as the user closing the view.
using System;
using System.IO;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
    None,
    Top,
    Left,
    Bottom,
    Right,
}

public class UniWebView : MonoBehaviour
{
    public delegate bool ShouldCloseDelegate(UniWebView webView);

    public event ShouldCloseDelegate OnShouldClose;

    public RectTransform ReferenceRectTransform { get; set; }

    public string Url { get; private set; }
    public bool IsShowing { get; private set; }
    public bool UserResizeEnabled { get; private set; }

    public void Load(string url, bool skipEncoding = false)
    {
        Url = url;
    }

    public bool Show(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        IsShowing = true;
        if (completionHandler != null) completionHandler();
        return true;
    }

    public bool Hide(bool fade = false, UniWebViewTransitionEdge edge = UniWebViewTransitionEdge.None, float duration = 0.4f, Action completionHandler = null)
    {
        IsShowing = false;
        if (completionHandler != null) completionHandler();
        return true;
    }

    public void SetWindowUserResizeEnabled(bool enabled)
    {
        UserResizeEnabled = enabled;
    }

    // What the user's close button does: asks OnShouldClose (no handler means yes) and hides the view when allowed.
    public bool Close()
    {
        var handler = OnShouldClose;
        bool shouldClose = handler == null || handler(this);
        if (shouldClose) Hide();
        return shouldClose;
    }
}

public static class UniWebViewHelper
{
    public static string PersistentDataURLForPath(string path)
    {
        return "file://" + Path.Combine(Application.persistentDataPath, path);
    }
}
