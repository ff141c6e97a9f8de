/*
 * Abstract base that wraps a display container as Asset with an opaque Tag and Delegate; Visible
 * reads and writes the asset's flag, so Asset must be set first.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;

namespace EvdeMex.App.ReversiD.UIControls
{
	public abstract class UIControl
	{
		public UIControl()
		{
		}
		public UIControl(DisplayObjectContainer asset)
		{
			Asset = asset;
		}

		public object Tag { get; set; }

		public object Delegate { get; set; }

		public DisplayObjectContainer Asset { get; protected set; }

		public bool Visible
		{
			get { return Asset.visible; }
			set { Asset.visible = value; }
		}

		public virtual void Destroy()
		{
			Asset = null;
			Delegate = null;
		}
	}
}
