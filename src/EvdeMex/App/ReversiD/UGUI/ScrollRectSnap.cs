using UnityEngine;

namespace EvdeMex.App.ReversiD.UGUI
{
	/// <summary>
	/// Snaps the InfiniteScroll of its object to whole items: while enabled, a position left
	/// between two items moves to the nearest one over SNAP_SECONDS, and every INTERVAL_SECONDS it
	/// moves on to the next item by itself.
	/// </summary>
	public class ScrollRectSnap : MonoBehaviour
	{
		private const float SNAP_SECONDS = 0.3f;
		private const float INTERVAL_SECONDS = 5f;

		private InfiniteScroll m_Scroll;
		private float m_Target;
		private float m_Idle;

		public void Setup()
		{
			m_Scroll = GetComponent<InfiniteScroll>();
			m_Target = m_Scroll == null ? 0f : m_Scroll.CurrentIndex;
			m_Idle = 0f;
		}

		private void Update()
		{
			if (m_Scroll == null)
			{
				return;
			}
			m_Idle += Time.deltaTime;
			if (m_Idle >= INTERVAL_SECONDS)
			{
				m_Idle = 0f;
				m_Target = m_Scroll.CurrentIndex + 1;
			}
			float position = m_Scroll.Position;
			if (!Mathf.Approximately(position, m_Target))
			{
				float step = Time.deltaTime / SNAP_SECONDS;
				m_Scroll.Position = Mathf.MoveTowards(position, m_Target, Mathf.Max(step, 0.0001f));
			}
		}
	}
}
