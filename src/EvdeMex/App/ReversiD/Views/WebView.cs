/*
 * Wraps a native web view for the display tree. Each Show builds a fresh GameObject carrying a
 * WebViewBehaviour, hands it the JS-message and error callbacks given to the constructor, and
 * loads the URL built from the base url, session and hash. Destroy drops the callbacks and the
 * GameObject, after which EvaluateJS does nothing.
 */
using System;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Utils;
   
namespace EvdeMex.App.ReversiD.Views
{
	/// <summary>
	/// DM-UnityWebView wrapper.
	/// </summary>
	public class WebView : AppDisplayObjectContainer
	{
		protected Action<string> mFromJSCallback;
		protected Action<string> mErrorCallback;
		
		protected GameObject mWebView_go;
		protected WebViewBehaviour mWebView;
		
		public WebView(Action<string> jsCallback, Action<string> errorCallback)
		{
			//-------------------------------
			// init
			mFromJSCallback = jsCallback;
			mErrorCallback = errorCallback;
		}
		
		public bool Hidden
		{
			// No null check, so this works only between Show and Destroy.
			set { mWebView.Hidden = value; }
		}
		//---------------------------------------------
		// functions
		public void Show(string url, string hash, float marginTop, float marginBottom, string session = null) 
		{
			// Replaces any view from an earlier Show, so at most one exists at a time.
			AddWebView();
			string full_url = UrlUtils.BuildRequestUrl(url, session, hash);
			mWebView.Show(full_url, marginTop, marginBottom);
		}
		
		public void EvaluateJS(string funcName)
		{
			if (mWebView != null && funcName != null) {
				mWebView.EvaluateJS(funcName);
			}
		}
		
		public override void Destroy()
		{
			//-------------------------------
			// destroy
			mErrorCallback = null;
			mFromJSCallback = null;
			RemoveWebView();
			
			base.Destroy();
		}
		
		//---------------------------------------------
		// private
		private void AddWebView()
		{
			RemoveWebView();
			
			mWebView_go = new GameObject();
			mWebView_go.name = "WEB_VIEW";
			mWebView = mWebView_go.AddComponent<WebViewBehaviour>();
			mWebView.ErrorCallback = mErrorCallback;
			// Callbacks are copied once here: the constructor's, or null after Destroy.
			mWebView.FromJSCallback = mFromJSCallback;
		}
		
		private void RemoveWebView()
		{
			GameObject.Destroy(mWebView_go);
			mWebView_go = null;
			mWebView = null;
		}
	}
}
