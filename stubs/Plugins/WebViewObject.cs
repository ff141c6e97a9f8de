// Stand-in for unity-webview's WebViewObject (not its code): a native browser view laid over the screen. There is
// no browser here: the view keeps its URL, margins and visibility, reports each page loaded to its callback, and
// runs no JavaScript. The page's part is played by the host: Shown is the view shown now (made visible or given a
// page, until hidden or destroyed), and CallFromPage(message) delivers what a tap on the page would send to Init's
// callback.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> mCallFromJS;
    private Action<string> mOnError;
    private Action<string> mOnLoaded;
    private string mUrl;
    private bool mVisible;
    private int mLeft, mTop, mRight, mBottom;

    /// <summary>The web view shown now, or null.</summary>
    public static WebViewObject Shown { get; private set; }

    /// <summary>A message from the page (what its JavaScript would send), given to Init's callback.</summary>
    public void CallFromPage(string message)
    {
        if (mCallFromJS != null) mCallFromJS(message);
    }

    public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null,
        Action<string> ld = null, bool enableWKWebView = false)
    {
        mCallFromJS = cb;
        mOnError = err;
        mOnLoaded = ld;
    }

    public void LoadURL(string url)
    {
        mUrl = url;
        Debug.Log("WebViewObject.LoadURL " + url);
        Shown = this;
        if (mOnLoaded != null) mOnLoaded(url);
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        mLeft = left;
        mTop = top;
        mRight = right;
        mBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        mVisible = v;
        if (v) Shown = this;
        else if (Shown == this) Shown = null;
    }

    void OnDestroy()
    {
        if (Shown == this) Shown = null;
    }

    public void EvaluateJS(string js)
    {
    }
}
