// Stand-in for unity-webview's WebViewObject (not its code): a native browser view laid over the screen. There is
// no browser here: the view keeps its URL, margins and visibility, reports each page loaded to its callback, and
// runs no JavaScript (so no message comes back from a page).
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
    }

    public void EvaluateJS(string js)
    {
    }
}
