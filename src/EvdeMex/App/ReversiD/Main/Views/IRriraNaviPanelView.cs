/*
 * A panel view with a single member, Show, which returns a TweenerObj that the caller can hold
 * onto.
 */
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.events;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.tweener;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public interface IRriraNaviPanelView
	{
		TweenerObj Show();
	}
}
