/*
 * Every frame, moves a display object to this GameObject's screen position plus a fixed offset.
 * Objects that implement IFloating2D receive the point through their Location property; all others
 * have x and y set directly.
 */
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Presentations
{
	public class SyncLocation2D : MonoBehaviour
	{
		public DisplayObject Display;
		public float Offset_X;
		public float Offset_Y;
		private Vector2 _prevLocation;

		private void Start()
		{
			Reset();
			Sync();
		}

		private void OnEnable()
		{
			Reset();
			Sync();
		}

		private void Update()
		{
			Reset();
			Sync();
		}

		private void Reset()
		{
			_prevLocation = Vector2.zero;
		}

		private void Sync()
		{
			if (Display == null)
			{
				return;
			}
			var location = UnityUtils.WorldToScreen(transform.position, null);

			if (location == _prevLocation)
			{
				return;
			}

			// The offset is added in both branches, so an offset of (10, -5) shifts the display
			// object by 10 in x and by -5 in y.
			if (Display is IFloating2D)
			{
				(Display as IFloating2D).Location = location + new Vector2(Offset_X, Offset_Y);
			}
			else
			{
				Display.x = location.x + Offset_X;
				Display.y = location.y + Offset_Y;
			}
		}
	}
}
