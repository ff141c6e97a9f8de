using System;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The deck tutorial's step pointing at the automatic deck button.
	/// </summary>
	public class TutorialDeckAutoView : TutorialDeckView
	{
		public TutorialDeckAutoView(Rect autoButtonRect, Action completeCallback)
			: base(new List<Rect> { autoButtonRect }, "TutorialDeckAutoView", completeCallback)
		{
		}
	}
}
