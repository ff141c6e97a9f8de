// Stand-in for Unity's RectTransform (not Unity's code): anchors, pivot, size and the rect they give
// inside the parent's rect; localPosition follows anchoredPosition as in Unity.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		/// <summary>
		/// Only Vertical is declared; Unity's RectTransform.Axis also has Horizontal, with the
		/// value 0.
		/// </summary>
		public enum Axis { Vertical = 1 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		Rect ParentRect
		{
			get
			{
				var p = parent as RectTransform;
				return p != null ? p.rect : new Rect(0, 0, 0, 0);
			}
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { var a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { var a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		// The pivot's offset from the point between the anchors.
		Vector2 AnchorReference
		{
			get
			{
				var pr = ParentRect;
				var amin = new Vector2(pr.x + pr.width * m_AnchorMin.x, pr.y + pr.height * m_AnchorMin.y);
				var amax = new Vector2(pr.x + pr.width * m_AnchorMax.x, pr.y + pr.height * m_AnchorMax.y);
				return Vector2.Lerp(amin, amax, 0f) + Vector2.Scale(amax - amin, m_Pivot);
			}
		}
		public Vector2 anchoredPosition
		{
			get { var lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference; }
			set { var r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				var pr = ParentRect;
				float w = m_SizeDelta.x + pr.width * (m_AnchorMax.x - m_AnchorMin.x);
				float h = m_SizeDelta.y + pr.height * (m_AnchorMax.y - m_AnchorMin.y);
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				var d = value - offsetMin;
				m_SizeDelta -= d;
				anchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
			}
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				var d = value - offsetMax;
				m_SizeDelta += d;
				anchoredPosition += Vector2.Scale(d, m_Pivot);
			}
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			GetLocalCorners(fourCornersArray);
			for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
		}

		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
		}
	}
}
