/*
 * Turns one or two pixel rectangles into screen-normalised corner points plus inset "round" corner
 * points and packs them into a VerticalObject when constructed. Rect positions use y measured down
 * from the top of the screen, so each corner flips y and divides by the screen size to give values
 * from 0 to 1 with y pointing up. The inset corners move each corner toward the rectangle's inside
 * by the round amount, with the vertical part scaled by the aspect ratio so the inset is the same
 * in pixels both ways. Any corner of an absent rectangle comes back as -Vector3.one.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
	internal class RectToVertices : ISquareVertices
	{
		private VerticalObject vo;
		
		private Rect _rect;
		private Rect? _rect2;
		
		/// <summary>
		/// Inset amount as a fraction of screen width; also passed to the VerticalObject.
		/// </summary>
		private float _round;
		private Vector3 _roundRight;
		private Vector3 _roundTop;
		
		/// <summary>
		/// Width over height, read once in the constructor, so a later screen resize does not
		/// change the inset offsets.
		/// </summary>
		private float aspectRate;
		
		public RectToVertices (Rect rect, Rect? rect2 = null, float round = 0.02f)
		{
			this._rect = rect;
			this._rect2 = rect2;
			this._round = round;
			this.aspectRate = (float)Screen.width / (float)Screen.height;
			this._roundRight = new Vector3 (round, 0f);
			// Scaling by the aspect ratio keeps the inset equal in pixels: on a 1000x500 screen
			// with round 0.02, the right offset is 0.02 (20 px) and the top offset is 0.04 (also
			// 20 px).
			this._roundTop = new Vector3 (0f, round * aspectRate);

			this.vo = new VerticalObject (round);
			// The corners are computed here from the screen size at this moment; the getters read
			// Screen again on each later call.
			this.vo.Add (new Verticle (GetTL (), GetTR (), GetBL (), GetBR (), GetRoundTL (), GetRoundTR (), GetRoundBL (), GetRoundBR ()));
			if (rect2.HasValue) {
				this.vo.Add (new Verticle (GetTL2 (), GetTR2 (), GetBL2 (), GetBR2 (), GetRoundTL2 (), GetRoundTR2 (), GetRoundBL2 (), GetRoundBR2 ()));
			}
		}

		public float Round {
			get { return _round; }
		}

		public VerticalObject GetVO ()
		{
			return this.vo;
		}

		public Vector3 GetTL ()
		{
			// Example on a 1000x500 screen with rect x=100, y=50: (100/1000, (500-50)/500) gives
			// (0.1, 0.9).
			return (new Vector3 (this._rect.x / Screen.width, (Screen.height - this._rect.y)/Screen.height));
		}

		public Vector3 GetTR ()
		{
			return (new Vector3 ((this._rect.x + this._rect.width) / Screen.width, (Screen.height - this._rect.y)/Screen.height));
		}
	
		public Vector3 GetBL ()
		{
			// Subtracting the height moves down the screen; with y=50 and height=100 on a 500 px
			// screen this gives (500-150)/500 = 0.7.
			return (new Vector3 (this._rect.x / Screen.width, (Screen.height - this._rect.y - this._rect.height)/Screen.height));
		}
	
		public Vector3 GetBR ()
		{
			return (new Vector3 ((this._rect.x + this._rect.width) / Screen.width, (Screen.height - this._rect.y - this._rect.height)/Screen.height));
		}
	
		public Vector3 GetTL2 ()
		{
			if (!this._rect2.HasValue) {
				// -Vector3.one marks a missing second rectangle; every "2" getter returns it when
				// none was given.
				return -Vector3.one;
			}
			return (new Vector3 (this._rect2.Value.x / Screen.width, (Screen.height - this._rect2.Value.y)/Screen.height));
		}
	
		public Vector3 GetTR2 ()
		{
			if (!this._rect2.HasValue) {
				return -Vector3.one;
			}
			return (new Vector3 ((this._rect2.Value.x + this._rect2.Value.width) / Screen.width, (Screen.height - this._rect2.Value.y)/Screen.height));
		}
	
		public Vector3 GetBL2 ()
		{
			if (!this._rect2.HasValue) {
				return -Vector3.one;
			}
			return (new Vector3 (this._rect2.Value.x / Screen.width, (Screen.height - this._rect2.Value.y - this._rect2.Value.height)/Screen.height));
		}
	
		public Vector3 GetBR2 ()
		{
			if (!this._rect2.HasValue) {
				return -Vector3.one;
			}
			return (new Vector3 ((this._rect2.Value.x + this._rect2.Value.width) / Screen.width, (Screen.height - this._rect2.Value.y - this._rect2.Value.height)/Screen.height));
		}
	
		public Vector3 GetRoundTL ()
		{
			// Moves right and down from the top-left, which is into the rectangle: with TL (0.1,
			// 0.9) and offsets 0.02/0.04 the result is (0.12, 0.86).
			var v = _roundRight - _roundTop;
			return v + GetTL ();
		}
	
		public Vector3 GetRoundTR ()
		{
			var v = -_roundRight - _roundTop;
			return v + GetTR ();
		}
	
		public Vector3 GetRoundBL ()
		{
			var v = _roundRight + _roundTop;
			return v + GetBL ();
		}
	
		public Vector3 GetRoundBR ()
		{
			// Bottom-right moves left and up, again toward the inside.
			var v = -_roundRight + _roundTop;
			return v + GetBR ();
		}
	
		public Vector3 GetRoundTL2 ()
		{
			// The offset is computed before the presence check, but it is only used when the
			// second rectangle exists.
			var v = _roundRight - _roundTop;
			if (!this._rect2.HasValue) {
				return -Vector3.one;
			}
			return v + GetTL2 ();
		}
	
		public Vector3 GetRoundTR2 ()
		{
			var v = -_roundRight - _roundTop;
			if (!this._rect2.HasValue) {
				return -Vector3.one;
			}
			return v + GetTR2 ();
		}
	
		public Vector3 GetRoundBL2 ()
		{
			var v = _roundRight + _roundTop;
			if (!this._rect2.HasValue) {
				return -Vector3.one;
			}

			return v + GetBL2 ();
		}
	
		public Vector3 GetRoundBR2 ()
		{
			var v = -_roundRight + _roundTop;
			if (!this._rect2.HasValue) {
				return -Vector3.one;
			}
			return v + GetBR2 ();
		}

		/// <summary>
		/// The third-rectangle getters take no input and always return the -Vector3.one marker.
		/// </summary>
		public Vector3 GetTL3 ()
		{
			return -Vector3.one;
		}

		public Vector3 GetTR3 ()
		{
			return -Vector3.one;
		}

		public Vector3 GetBL3 ()
		{
			return -Vector3.one;
		}

		public Vector3 GetBR3 ()
		{
			return -Vector3.one;
		}

		public Vector3 GetRoundTL3 ()
		{
			return -Vector3.one;
		}

		public Vector3 GetRoundTR3 ()
		{
			return -Vector3.one;
		}

		public Vector3 GetRoundBL3 ()
		{
			return -Vector3.one;
		}

		public Vector3 GetRoundBR3 ()
		{
			return -Vector3.one;
		}
	}
}
