// Stand-in for Unity's yield instructions (not Unity's code): what a coroutine can wait on. HostLoop
// reads them; CustomYieldInstruction is polled through keepWaiting once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_YieldFrame;
		internal float m_WaitUntil;
		internal bool m_Done;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	// An operation that finishes later; HostLoop and isDone poll it (Poll may finish it).
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		internal float m_Progress;
		Action<AsyncOperation> m_Completed;

		public bool isDone { get { if (!m_Done) Poll(); return m_Done; } }
		public float progress { get { if (!m_Done) Poll(); return m_Done ? 1f : m_Progress; } }
		public int priority { get; set; }
		public virtual bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add { if (m_Done) value(this); else m_Completed += value; }
			remove { m_Completed -= value; }
		}

		/// <summary>
		/// Poll does nothing in this base class, so a plain AsyncOperation finishes only when
		/// Finish is called.
		/// </summary>
		protected internal virtual void Poll() { }

		internal void Finish()
		{
			if (m_Done) return;
			m_Done = true;
			m_Progress = 1f;
			var c = m_Completed;
			m_Completed = null;
			if (c != null) c(this);
		}
	}
}
