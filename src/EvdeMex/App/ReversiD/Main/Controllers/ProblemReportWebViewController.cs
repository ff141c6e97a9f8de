/*
 * Lets the player report a problem with a PvP battle from a web page. When the page sends
 * "problemReport" with a problemId, the page is hidden, the stage is locked and the report is sent
 * together with PvPBattleNo. Success sets Reported and closes with "yes". Failure closes with null
 * after an error alert. PvPBattleNo has to be assigned before the page sends its message, since
 * Send reads it then.
 */
using System.Collections.Generic;
using pumpkin.display;
using System;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using SimpleJSON;
using EvdeMex.App.ReversiD.Main.Helpers;


namespace EvdeMex.App.ReversiD.Main.Controllers {
	public class ProblemReportWebViewController : WebViewController	{

		/// <summary>
		/// 条件を満たした場合に値がセットされます.
		/// </summary>
		public string PvPBattleNo;

		public ProblemReportWebViewController(DisplayObjectContainer container, string url, Action<object> closeCallback = null) : base(container, url, closeCallback) {
		}

		public bool Reported { get; private set; }

		
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear (animated, destinationContent, navigationOptions);
		} // func
		
		public override void Disappear(bool animated) {
			base.Disappear(animated);
		} // func

		public override void Destroy() {
			base.Destroy();
		} // func
		

		
		protected override string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams) {
			// Any other message, or "problemReport" without a problemId, closes with null and
			// sends nothing.
			if(message == "problemReport" && messageParams.ContainsKey("problemId")) {
				WebViewHidden	= true;
				LockStage();
				Report(messageParams["problemId"]);
			} else {
				Close(null);
			}

			return null;
		} // func
		
		
		private void Report(string problemId) {
			PvPBattleProblemReportAPI api	= new PvPBattleProblemReportAPI(UserManager.Instance.Session);
			api.RegisterCallback((AppAPI sender) => {
				Success();
			}, (AppAPI sender, APIError apiError) => {
				Failure(apiError);
			});
			// PvPBattleNo is read at send time, not at construction.
			api.Send(PvPBattleNo, problemId);
		} // func
		
		private void Success() {
			UnlockStage();
			// Reported becomes true only on API success and otherwise stays false.
			Reported		= true;
			
			AlertsFactory.CreateProblemReportSuccess(mContainer_mc.stage, (IAlert sender, int index) => {
				Close("yes");
			});
		} // func
		
		private void Failure(APIError apiError) {
			// Both outcomes unlock the stage before showing their alert.
			UnlockStage();
			AlertsFactory.CreateAPIError(mContainer_mc.stage, apiError, (IAlert sender, int index) => {
				Close(null);
			}, "關閉");
		} // func
		
	} // class
	
} // namespace
