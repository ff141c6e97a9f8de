/*
 * Orders strings so that embedded digit runs compare by numeric value, for example "a2" before
 * "a10". The same ordering is offered for arbitrary objects through ToString and for
 * AudioResourceSetting through its name. STResources, also declared here, wraps
 * Resources.UnloadUnusedAssets so that only one unload runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
	/// <summary>
	/// 文字列中の数字部分を数値として比較する
	/// </summary>
	public class NaturalStringComparer : IComparer, IComparer<string>, IComparer<AudioResourceSetting>
	{
		public NaturalStringComparer()
		{
		}


		public int Compare(string x, string y)
		{
			if (x == null)
			{
				if (y == null)
				{
					return 0;
				}

				return -1;
			}

			if (y == null)
			{
				return 1;
			}

			// Because the regex captures the digit group, Split keeps the digits in its result, so
			// parts alternate text, number, text. For example, "a 10b" gives "a", "10", "b", with
			// the surrounding spaces dropped.
			Regex numberRegex = new Regex("\\s*([0-9]+)\\s*");
			string[] xParts = numberRegex.Split(x);
			string[] yParts = numberRegex.Split(y);
			int partCount = Mathf.Min(xParts.Length, yParts.Length);
			int numberLengthDiff = 0;

			for (int i = 0; i < partCount; i++)
			{
				// 文字列部分
				string xPart = xParts[i];
				string yPart = yParts[i];
				int result = string.Compare(xPart, yPart);
				if (result != 0)
				{
					return result;
				}

				// 数字部分
				i++;
				if (partCount <= i)
				{
					break;
				}

				xPart = xParts[i];
				yPart = yParts[i];
				double xNumber, yNumber;
				if (double.TryParse(xPart, out xNumber) && double.TryParse(yPart, out yNumber))
				{
					if (xNumber != yNumber)
					{
						return xNumber.CompareTo(yNumber);
					}

					// Equal values written differently, such as "07" and "7", are remembered
					// through the first length difference found. That difference decides the order
					// only if nothing else differs.
					if (numberLengthDiff == 0)
					{
						numberLengthDiff = xPart.Length - yPart.Length;
					}
				}
				else
				{
					return string.Compare(xPart, yPart);
				}
			}

			if (numberLengthDiff != 0)
			{
				return numberLengthDiff;
			}

			// When all compared parts match, the shorter string sorts first.
			return x.Length - y.Length;
		}


		public int Compare(object x, object y)
		{
			return Compare(x.ToString(), y.ToString());
		}


		public int Compare(AudioResourceSetting x, AudioResourceSetting y)
		{
			return Compare(x.name, y.name);
		}
	}
}

/// <summary>
/// STResources.
/// </summary>
public static class STResources
{
	static private AsyncOperation mUnloadOperation;
	
	static public bool IsUnloading()
	{
		return (mUnloadOperation != null) && !mUnloadOperation.isDone;
		}
	
	
	static public AsyncOperation UnloadUnusedAssets()
	{
		if (!IsUnloading())
		{
			mUnloadOperation = Resources.UnloadUnusedAssets();
	}
	
		return mUnloadOperation;
	}
}
