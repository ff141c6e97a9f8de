/*
 * Stores one battle number string in PlayerPrefs and checks a given number against it. The check
 * is false when nothing is stored, and null or empty numbers are never saved.
 */
using UnityEngine;

/// <summary>
/// No game display record.
/// </summary>
public class NoGameDisplayRecord {

	public static readonly string LAST_PVP_NOGAME_KEY = "last_pvp_nogame_display";

	public static bool IsMatchLastNoGameNo (string battleNo) {
		return PlayerPrefs.HasKey (LAST_PVP_NOGAME_KEY) && PlayerPrefs.GetString (LAST_PVP_NOGAME_KEY) == battleNo;
	}

	public static void SaveLastNoGameNo (string battleNO) {
		if (string.IsNullOrEmpty (battleNO)) {
			return;
		}
		PlayerPrefs.SetString (LAST_PVP_NOGAME_KEY, battleNO);
	}

}
