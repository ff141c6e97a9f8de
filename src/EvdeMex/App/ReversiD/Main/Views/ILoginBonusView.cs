/*
 * A login bonus view with a Build call and a Show call that takes a callback.
 */
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
	internal interface ILoginBonusView
	{
		void Build();
		void Show(Action callback);
	}
}
