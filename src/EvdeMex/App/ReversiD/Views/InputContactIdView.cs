/*
 * A contact-id input that opens a number-pad keyboard and strips every non-digit character before
 * the text reaches the base field, up to 11 characters by default.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Views
{
	public class InputContactIdView : InputTextView
	{
		public InputContactIdView(MovieClip asset, int fontSize = 68, int maxChars = 11) : base(asset, false, fontSize, maxChars)
		{
			mKeyboardType = TouchScreenKeyboardType.NumberPad;
		}

		protected override void SetTextField(string text)
		{
			var newText = string.Empty;
			foreach(var c in text)
			{
				// 全角、半角の数字のみ残す。それ以外は削除する。
				if (CharUtils.IsNumber(c, true))
				{
					newText += c;
				}
			}
			base.SetTextField(newText);
		}
	}
}
