/*
 * An indicator with an animating flag and appear, black-appear and disappear calls.
 */
using UnityEngine;
using pumpkin.events;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Utils
{
	internal interface IIndicator
	{
		bool IsAnimating { get; set; }
		void Appear();
		void AppearBlack();
		void Disappear();
	}
}
