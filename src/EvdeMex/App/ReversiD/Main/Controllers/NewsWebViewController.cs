/*
 * Shows the news page, whose URL is not known up front. Constructing the controller marks news as
 * read and saves the display time before anything is fetched. Show then gets the URL through
 * GetNewsAPICache and only then adds the web view. On a fetch error an alert is shown and the
 * controller closes with null.
 */
using pumpkin.display;
using System;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	public class NewsWebViewController : WebViewController {
		
		public NewsWebViewController(DisplayObjectContainer container, Action<object> closeCallback = null) : base(container, null, closeCallback) {
			// 既読処理.
			UserManager.Instance.ReadNews();
			NewsCheckHelper.SaveDisplayUnixTime();
		}
		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear (animated, destinationContent, navigationOptions);
		} // func
		
		public override void Disappear(bool animated) {
			base.Disappear(animated);
		} // func
		
		public override void Destroy() {
			base.Destroy();
		} // func
		
		
		protected override void Show() {
			// A null mView_mc means the view is gone; the same check runs in both callbacks
			// because the reply can arrive after teardown.
			if (mView_mc == null) {
				return;
			}
			ShowIndicator();
			
			GetNewsAPICache api	= new GetNewsAPICache();
			api.Retrieve((JSONNode node) => {
				if (mView_mc == null) {
					return;
				}
				
				// news_url from the response becomes the page URL just before AddWebView uses it.
				WebViewURL = (string) node["news_url"];
				AddWebView();
				
			}, (APIError apiError) => {
				
				if (mView_mc == null) {
					return;
				}
				
				AlertsFactory.CreateAPIError(mView_mc.stage, apiError, (IAlert alert, int index) => {
					Close(null);
				}, "關閉");
				
			});
		} // func
		
	} // class
	
} // namespace
