/*
 * Stores doubles in PlayerPrefs as round-trip "R" strings and saves after each write; missing,
 * empty or unparsable values read back as 0.
 */
namespace EvdeMex.App.ReversiD.Utils
{
	public class PlayerPrefsUtils
	{
		public static double GetDouble(string key)
		{
			var strVal = UnityEngine.PlayerPrefs.GetString (key);
			if(string.IsNullOrEmpty(strVal)) return 0;

			double val = 0;
			double.TryParse(strVal, out val);
			return val;
		}

		public static void SetDouble(string key, double val)
		{
			try
			{
				UnityEngine.PlayerPrefs.SetString (key, val.ToString ("R"));
				UnityEngine.PlayerPrefs.Save ();
			}
			catch(System.Exception)
			{

			}
		}
	}
}
