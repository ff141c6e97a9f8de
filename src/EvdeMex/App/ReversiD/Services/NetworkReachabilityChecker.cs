/*
 * Reports offline only after two consecutive checks see NotReachable, and any reachable check
 * resets the count. Example: the first failure gives count 1 and true, the second gives count 2
 * and false.
 */
using EvdeMex.App.ReversiD;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Services {
	public class NetworkReachabilityChecker {
		static readonly int thresholdLevel = 2;

		static int errorCount = 0;

		public static bool IsOnline () {
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				errorCount++;
			} else {
				ResetErrorCount ();
			}
			return errorCount < thresholdLevel;
		}

		public static void Destroy () {
			ResetErrorCount ();
		}

		private static void ResetErrorCount () {
			errorCount = 0;
		}
	}
}
