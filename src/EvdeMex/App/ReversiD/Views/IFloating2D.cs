/*
 * Something positioned in 2D through a readable and writable Vector2 Location, with no other
 * members.
 */
using UnityEngine;
using pumpkin.events;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Common.Essentials;
using pumpkin.utils;
using pumpkin.text;
using EvdeMex.App.ReversiD.UIControls;
using pumpkin.display;
using EvdeMex.App.ReversiD.Main.Utils;

namespace EvdeMex.App.ReversiD.Views
{
	public interface IFloating2D
	{
		Vector2 Location { get; set; }
	}
}
