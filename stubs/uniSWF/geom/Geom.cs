// Stand-in for uniSWF's geometry (not uniSWF's code): a rectangle and a 2-D affine matrix in the
// display list's coordinates (x to the right, y down).
using UnityEngine;

namespace pumpkin.geom
{
	public class Rectangle
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rectangle(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public Rect rect { get { return new Rect(x, y, width, height); } }

		public override string ToString() { return "(x=" + x + ", y=" + y + ", w=" + width + ", h=" + height + ")"; }
	}

	/// <summary>x' = a*x + c*y + tx; y' = b*x + d*y + ty.</summary>
	public class Matrix
	{
		public float a = 1f;
		public float b;
		public float c;
		public float d = 1f;
		public float tx;
		public float ty;

		internal Matrix(float a, float b, float c, float d, float tx, float ty)
		{
			this.a = a; this.b = b; this.c = c; this.d = d; this.tx = tx; this.ty = ty;
		}

		/// <summary>This matrix applied after m: the result maps a point first by m, then by this.</summary>
		internal Matrix Multiply(Matrix m)
		{
			return new Matrix(
				a * m.a + c * m.b, b * m.a + d * m.b,
				a * m.c + c * m.d, b * m.c + d * m.d,
				a * m.tx + c * m.ty + tx, b * m.tx + d * m.ty + ty);
		}

		internal Vector2 transformPoint(Vector2 p)
		{
			return new Vector2(a * p.x + c * p.y + tx, b * p.x + d * p.y + ty);
		}

		internal Matrix Inverse()
		{
			float det = a * d - b * c;
			if (det == 0f) { return new Matrix(0f, 0f, 0f, 0f, -tx, -ty); }
			float ia = d / det, ib = -b / det, ic = -c / det, id = a / det;
			return new Matrix(ia, ib, ic, id, -(ia * tx + ic * ty), -(ib * tx + id * ty));
		}
	}
}
