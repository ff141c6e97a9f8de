// Stand-in for uniSWF's DisplayObject (not uniSWF's code): position, scale, rotation, alpha and
// visibility kept for real; bounds come from what the object draws (its graphics, a text box, a
// size set on a blank placeholder) and from its children; local and global points are mapped
// through the parents' transforms. Nothing is rendered.
using System;
using System.Collections.Generic;
using pumpkin.events;
using pumpkin.geom;
using UnityEngine;

namespace pumpkin.display
{
	public static class BlendMode
	{
		public const int ADD = 1;
	}

	public class DisplayObject : EventDispatcher
	{
		public string name;
		public float x;
		public float y;
		public float scaleX = 1f;
		public float scaleY = 1f;
		public float rotation;
		public float alpha = 1f;
		public bool visible = true;
		public bool mouseEnabled = true;
		public int blendMode;
		public Color colorTransform = Color.white;
		public object userData;

		private Rect mClipRect;
		private bool mHasClipRect;

		// What the object itself draws, in its own coordinates.
		internal bool hasContent;
		internal float contentXMin, contentYMin, contentXMax, contentYMax;

		private Graphics mGraphics;

		internal DisplayObjectContainer mParent;

		/// <summary>Setting it moves the object: out of its parent, into the new one (at the top).</summary>
		public DisplayObjectContainer parent
		{
			get { return mParent; }
			set
			{
				if (value == mParent) { return; }
				if (mParent != null) { mParent.removeChild(this); }
				if (value != null) { value.addChild(this); }
			}
		}

		public Stage stage
		{
			get
			{
				DisplayObject d = this;
				while (d.mParent != null) { d = d.mParent; }
				return d as Stage;
			}
		}

		public Graphics graphics
		{
			get
			{
				if (mGraphics == null) { mGraphics = new Graphics(this); }
				return mGraphics;
			}
		}

		public Rect clipRect
		{
			get { return mClipRect; }
			set { mClipRect = value; mHasClipRect = true; }
		}

		public bool hasClipRect
		{
			get { return mHasClipRect; }
			set { mHasClipRect = value; }
		}

		internal void ExtendContent(float xMin, float yMin, float xMax, float yMax)
		{
			if (!hasContent)
			{
				contentXMin = xMin; contentYMin = yMin; contentXMax = xMax; contentYMax = yMax;
				hasContent = true;
				return;
			}
			contentXMin = Math.Min(contentXMin, xMin);
			contentYMin = Math.Min(contentYMin, yMin);
			contentXMax = Math.Max(contentXMax, xMax);
			contentYMax = Math.Max(contentYMax, yMax);
		}

		internal void ClearContent() { hasContent = false; }

		// ---- transforms ----

		/// <summary>Maps this object's coordinates to its parent's.</summary>
		internal Matrix getMatrix()
		{
			double r = rotation * Math.PI / 180.0;
			float cos = (float)Math.Cos(r), sin = (float)Math.Sin(r);
			return new Matrix(scaleX * cos, scaleX * sin, -scaleY * sin, scaleY * cos, x, y);
		}

		/// <summary>Maps this object's coordinates to the root's (the stage's).</summary>
		public Matrix getFullMatrix()
		{
			Matrix m = getMatrix();
			for (DisplayObject p = mParent; p != null; p = p.mParent)
			{
				m = p.getMatrix().Multiply(m);
			}
			return m;
		}

		public Vector2 localToGlobal(Vector2 point)
		{
			return getFullMatrix().transformPoint(point);
		}

		public Vector2 globalToLocal(Vector2 point)
		{
			return getFullMatrix().Inverse().transformPoint(point);
		}

		// ---- bounds ----

		/// <summary>Bounds of what this object and its children draw, in its own coordinates; false if nothing.</summary>
		internal virtual bool LocalBounds(out float xMin, out float yMin, out float xMax, out float yMax)
		{
			xMin = contentXMin; yMin = contentYMin; xMax = contentXMax; yMax = contentYMax;
			return hasContent;
		}

		internal bool BoundsIn(Matrix m, out float xMin, out float yMin, out float xMax, out float yMax)
		{
			float lx0, ly0, lx1, ly1;
			if (!LocalBounds(out lx0, out ly0, out lx1, out ly1))
			{
				xMin = yMin = xMax = yMax = 0f;
				return false;
			}
			Vector2 p0 = m.transformPoint(new Vector2(lx0, ly0));
			Vector2 p1 = m.transformPoint(new Vector2(lx1, ly0));
			Vector2 p2 = m.transformPoint(new Vector2(lx0, ly1));
			Vector2 p3 = m.transformPoint(new Vector2(lx1, ly1));
			xMin = Math.Min(Math.Min(p0.x, p1.x), Math.Min(p2.x, p3.x));
			xMax = Math.Max(Math.Max(p0.x, p1.x), Math.Max(p2.x, p3.x));
			yMin = Math.Min(Math.Min(p0.y, p1.y), Math.Min(p2.y, p3.y));
			yMax = Math.Max(Math.Max(p0.y, p1.y), Math.Max(p2.y, p3.y));
			return true;
		}

		/// <summary>Bounds of this object in the coordinates of targetCoordinateSpace (the root's if null).</summary>
		public Rectangle getBounds(DisplayObject targetCoordinateSpace)
		{
			Matrix m = getFullMatrix();
			if (targetCoordinateSpace != null)
			{
				m = targetCoordinateSpace.getFullMatrix().Inverse().Multiply(m);
			}
			float x0, y0, x1, y1;
			if (!BoundsIn(m, out x0, out y0, out x1, out y1))
			{
				return new Rectangle(m.tx, m.ty, 0f, 0f);
			}
			return new Rectangle(x0, y0, x1 - x0, y1 - y0);
		}

		private float UnscaledWidth
		{
			get
			{
				float x0, y0, x1, y1;
				return LocalBounds(out x0, out y0, out x1, out y1) ? x1 - x0 : 0f;
			}
		}

		private float UnscaledHeight
		{
			get
			{
				float x0, y0, x1, y1;
				return LocalBounds(out x0, out y0, out x1, out y1) ? y1 - y0 : 0f;
			}
		}

		/// <summary>Width of the bounds in the parent's coordinates. Setting it scales the object; on one
		/// that draws nothing yet (a blank placeholder) it gives it a box of that size.</summary>
		public virtual float width
		{
			get
			{
				float x0, y0, x1, y1;
				return BoundsIn(getMatrix(), out x0, out y0, out x1, out y1) ? x1 - x0 : 0f;
			}
			set
			{
				float w = UnscaledWidth;
				if (w > 0f) { scaleX = value / w; return; }
				float sx = scaleX == 0f ? 1f : Math.Abs(scaleX);
				float top = hasContent ? contentYMin : 0f, bottom = hasContent ? contentYMax : 0f;
				float left = hasContent ? contentXMin : 0f;
				hasContent = true;
				contentXMin = left; contentXMax = left + value / sx; contentYMin = top; contentYMax = bottom;
			}
		}

		public virtual float height
		{
			get
			{
				float x0, y0, x1, y1;
				return BoundsIn(getMatrix(), out x0, out y0, out x1, out y1) ? y1 - y0 : 0f;
			}
			set
			{
				float h = UnscaledHeight;
				if (h > 0f) { scaleY = value / h; return; }
				float sy = scaleY == 0f ? 1f : Math.Abs(scaleY);
				float left = hasContent ? contentXMin : 0f, right = hasContent ? contentXMax : 0f;
				float top = hasContent ? contentYMin : 0f;
				hasContent = true;
				contentXMin = left; contentXMax = right; contentYMin = top; contentYMax = top + value / sy;
			}
		}

		/// <summary>Width and height of the object's own art, unscaled.</summary>
		public float srcWidth { get { return UnscaledWidth; } }
		public float srcHeight { get { return UnscaledHeight; } }

		// ---- pointer ----

		public virtual float mouseX { get { return globalToLocal(new Vector2(Stage.pointerX, Stage.pointerY)).x; } }
		public virtual float mouseY { get { return globalToLocal(new Vector2(Stage.pointerX, Stage.pointerY)).y; } }

		/// <summary>Whether the last pointer position lies inside this object's bounds.</summary>
		public bool hitTestMousePoint(bool shapeFlag)
		{
			float x0, y0, x1, y1;
			if (!BoundsIn(getFullMatrix(), out x0, out y0, out x1, out y1)) { return false; }
			return Stage.pointerX >= x0 && Stage.pointerX <= x1 && Stage.pointerY >= y0 && Stage.pointerY <= y1;
		}

		// ---- children by name (containers) ----

		public virtual DisplayObject getChildByName(string name) { return null; }

		public virtual T getChildByName<T>(string name) where T : DisplayObject { return null; }

		/// <summary>True if this object and all its parents are visible and it is on a stage.</summary>
		internal bool VisibleOnStage
		{
			get
			{
				DisplayObject d = this;
				while (d != null)
				{
					if (!d.visible) { return false; }
					if (d is Stage) { return true; }
					d = d.mParent;
				}
				return false;
			}
		}

		public override string ToString()
		{
			return "[" + GetType().Name + (name != null ? " " + name : "") + "]";
		}
	}

	/// <summary>What an object draws: recorded only as the area it covers.</summary>
	public class Graphics
	{
		private readonly DisplayObject mOwner;

		internal Graphics(DisplayObject owner) { mOwner = owner; }

		public void clear() { mOwner.ClearContent(); }

		public void drawRectUV(Material material, Rect uv, Rect rect) { Cover(rect); }

		public void drawRectUV(Texture texture, Rect uv, Rect rect) { Cover(rect); }

		public void drawSolidRectangle(Color color, float x, float y, float width, float height)
		{
			Cover(new Rect(x, y, width, height));
		}

		private void Cover(Rect r)
		{
			mOwner.ExtendContent(Math.Min(r.x, r.x + r.width), Math.Min(r.y, r.y + r.height),
				Math.Max(r.x, r.x + r.width), Math.Max(r.y, r.y + r.height));
		}
	}
}
