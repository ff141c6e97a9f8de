/*
 * Supplies a header frame display object and the vertical offset for its detail.
 */
using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public interface INavigationBarHeaderFrameDetail
	{
		DisplayObject CreateHeaderFrameBase();
		float  GetDetailOffsetY();
	}
}
