/*
 * Hosts one WebViewObject on a child GameObject and routes its JS messages and errors to the
 * public callbacks. Show only stores the margins and starts a coroutine; the view itself is
 * created after the end of that frame, replacing any earlier one, then loaded, given top and
 * bottom margins and made visible. Disabling or destroying the component resets the view and stops
 * pending coroutines, so a Show still waiting for the frame end builds nothing afterwards.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace EvdeMex.App.ReversiD.Views
{
    /// <summary>
    /// DM-UnityWebView version 2.2.9+で実装しています。
    /// https://github.com/gree/unity-webview
    /// </summary>
    public class WebViewBehaviour : MonoBehaviour
    {
        public const string WEB_VIEW_NAME = "__WebViewBehaviour_WebView__";

        public Action<string> ErrorCallback;
        public Action<string> FromJSCallback;

        protected float mMarginTop;
        protected float mMarginBottom;

        protected GameObject mGoWebView;
        protected WebViewObject mWebView;
        
        void OnDisable()
        {
            Reset();
            this.StopAllCoroutines();
        }
        void OnDestroy()
        {
            Reset();
            this.StopAllCoroutines();
        }

        public void Show(string url, float marginTop, float marginBottom)
        {
            mMarginTop = marginTop;
            mMarginBottom = marginBottom;
            // Returns before the view exists: Hidden and EvaluateJS use mWebView, which stays null
            // until the coroutine has passed its end-of-frame wait.
            StartCoroutine("ShowWebView", url);
        }

        public bool Hidden
        {
            set { mWebView.SetVisibility(!value); }
        }

        public void EvaluateJS(string funcName)
        {
            mWebView.EvaluateJS(funcName);
        }

        protected void Reset()
        {
            // The guard lets Reset run when no view exists, as in OnDisable before any Show.
            if (this.mGoWebView != null)
            {
                GameObject.Destroy(this.mGoWebView);
                mGoWebView = null;
                // Unity destroys the GameObject only at the end of the frame, so the component can
                // still be hidden at once here.
                mWebView.SetVisibility(false);
                mWebView = null;
            }
        }

        protected IEnumerator ShowWebView(string url)
        {
            Reset();
            // wait for the end of the frame so that the webview's parent doesn't get set to null
            yield return new WaitForEndOfFrame();

            mGoWebView = new GameObject(WEB_VIEW_NAME);
            mGoWebView.transform.parent = gameObject.transform;
            mGoWebView.transform.localPosition = new Vector3(0, 0, 0);
            mGoWebView.transform.localScale = new Vector3(1, 1, 0);

            mWebView = mGoWebView.AddComponent<WebViewObject>();
            mWebView.Init(CallFromJS, true, string.Empty, ErrorWebView, CompleteLoadWebView, false);
            mWebView.LoadURL(url);

            // Margins are truncated to whole numbers, for example 88.7 becomes 88; left and right
            // stay 0.
            mWebView.SetMargins(0, (int)mMarginTop, 0, (int)mMarginBottom);
            mWebView.SetVisibility(true);
        }
        
        private void ErrorWebView(string message)
        {
            // With no callback set the message is dropped; WebView assigns both callbacks right
            // after AddComponent, before calling Show.
            if (ErrorCallback != null)
            {
                ErrorCallback(message);
            }
        }
        
        private void CompleteLoadWebView(string message)
        {
        }

        private void CallFromJS(string message)
        {
            if (FromJSCallback != null)
            {
                FromJSCallback(message);
            }
        }
    }
}
