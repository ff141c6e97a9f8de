/*
 * Handles the device-change title page, where any message from the page closes the controller. The
 * five device-change choices close it with the message string as the close result, so the caller
 * can see which option was picked. Every other message closes it with null.
 */
using System.Collections.Generic;
using pumpkin.display;
using System;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Models;


namespace EvdeMex.App.ReversiD.Main.Controllers {
	public class ChangeDeviceTitleWebViewController : WebViewController {

		public ChangeDeviceTitleWebViewController(DisplayObjectContainer container, string url, Action<object> closeCallback = null) : base(container, url, closeCallback) {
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
		
		protected override string DelegateJSCallback(string callFrom, string message, Dictionary<string, string> messageParams) {
			switch(message) {
				// 機種変更ページへ移動
				case "newDeviceUsePasscord":
				case "newDeviceConnectFacebook":
				case "newDeviceConnectTwitter":
				case "newDeviceConnectLine":
				case "directMoveChangeDevicePage":
				Close(message);
				break;
				
				default:
				Close(null);
				break;
			}
			return null;
		} // func
		
	} // class
	
} // namespace
