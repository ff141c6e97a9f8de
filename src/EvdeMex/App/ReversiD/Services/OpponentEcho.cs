/*
 * Relays echo replies through a static event. SetContent wraps a token and its JSON content in
 * EchoReplyEventArgs and raises EchoReplyHandler with a null sender; nothing happens when no
 * handler is subscribed.
 */
using System;
using EvdeMex.App.ReversiD;
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Services {
	public static class OpponentEcho {
		public static event EventHandler<EchoReplyEventArgs> EchoReplyHandler;

		public static void BroadcastEchoReply (EchoReplyEventArgs e) {
			if (EchoReplyHandler != null) {
				EchoReplyHandler(null, e);
			}
		}

		internal static void SetContent (string token, JSONNode content) {
			BroadcastEchoReply (new EchoReplyEventArgs (token, content));
		}
	}

	public class EchoReplyEventArgs: EventArgs {
		internal EchoReplyEventArgs (string token, JSONNode content) {
			Token = token;
			this.Content = content;
		}

		public string Token { get; private set; }
		public JSONNode Content { get; private set; }

	}

}
