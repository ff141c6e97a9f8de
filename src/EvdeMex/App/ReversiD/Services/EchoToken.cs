/*
 * Tracks pending echo tokens in a static list and resolves each one once. Register rejects a
 * duplicate by throwing, adds the token and starts a polling coroutine. GotReply flags the token
 * and ignores unknown ones, and the coroutine then removes it and calls either the reply or the
 * timeout callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Services {
	internal class EchoToken {

		private static List<EchoToken> tokens = new List<EchoToken> ();
		internal bool Replied;
		internal EchoToken (string token) {
			Token = token;
			Replied = false;
		}

		private static EchoToken GetToken (string token) {
			return tokens.FirstOrDefault (et => et.Token == token);
		}

		internal static bool HasToken (string token) {
			return GetToken (token) != null;
		}

		internal static void Register (string token, Action callback, Action timeout) {
			if (HasToken (token)) {
				throw new Exception (string.Format ("tried to register duplicate token.: {0}", token));
			}
			tokens.Add (new EchoToken (token));
			UnityUtils.StartCoroutine (WaitReply (token, callback, timeout));
		}

		internal static void GotReply (string token) {
			if (HasToken (token)) {
				GetToken (token).Replied = true;
			}
		}

		/// <summary>
		/// Adds Time.deltaTime every frame and checks the time before the reply flag. Once more
		/// than 5 seconds have passed, the timeout wins even if a reply was flagged that frame. The
		/// loop also exits silently if the token has left the list.
		/// </summary>
		private static IEnumerator WaitReply (string token, Action callback, Action timeout) {
			var time = 0f;
			while (true) {
				var t = GetToken (token);
				if (t == null) {
					yield break;
				}
				if ((time += Time.deltaTime) > 5f) {
					tokens.Remove (t);
					timeout ();
					yield break;
				}
				if (t.Replied) {
					tokens.Remove (t);
					callback ();
					yield break;
				}
				yield return null;
			}
		}

		internal string Token { get; private set; }
	}
}
