// Stand-in for unity-webview's WebViewObject (not its code): a native browser view laid over the screen. There is
// no browser here: the view keeps its URL, margins and visibility, reports each page loaded to its callback, and
// runs no JavaScript but the page's reload ("reload()"), reported as a load. The page's part is played by the host:
// Shown is the view the player reaches now (the last made visible that still is, else the last given a page, whose
// script runs while the game keeps it hidden, as a reloading page does, until destroyed), and CallFromPage(message)
// delivers what a tap on the page, or its script, would send to Init's callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    private Action<string> mCallFromJS;
    private Action<string> mOnError;
    private Action<string> mOnLoaded;
    private string mUrl;
    private bool mVisible;
    private int mLeft, mTop, mRight, mBottom;

    // The live views with a page, the last loaded or made visible last.
    private static readonly List<WebViewObject> sPages = new List<WebViewObject>();

    /// <summary>The web view the player reaches now, or null.</summary>
    public static WebViewObject Shown
    {
        get
        {
            for (int i = sPages.Count - 1; i >= 0; i--)
            {
                if (sPages[i].mVisible) return sPages[i];
            }
            return sPages.Count > 0 ? sPages[sPages.Count - 1] : null;
        }
    }

    private void Latest()
    {
        sPages.Remove(this);
        sPages.Add(this);
    }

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
        Latest();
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
        if (v && mUrl != null) Latest();
    }

    void OnDestroy()
    {
        sPages.Remove(this);
    }

    /// <summary>The page's own reload ("reload()") loads its URL again; other scripts run nowhere.</summary>
    public void EvaluateJS(string js)
    {
        if (js == "reload()" && mUrl != null) LoadURL(mUrl);
    }
}
