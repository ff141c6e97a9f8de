// Stand-in for uniSWF's EventDispatcher (not uniSWF's code): listeners kept by event type, called
// in the order added; a bubbling event dispatched on a display object then runs its parents'
// listeners. An object listening to ENTER_FRAME gets one each frame of the Unity stand-in's loop.
using System.Collections.Generic;

namespace pumpkin.events
{
	public class EventDispatcher
	{
		public delegate void EventCallback(CEvent e);

		private Dictionary<string, List<EventCallback>> mListeners;

		public void addEventListener(string type, EventCallback callback)
		{
			if (callback == null) { return; }
			if (mListeners == null) { mListeners = new Dictionary<string, List<EventCallback>>(); }
			List<EventCallback> list;
			if (!mListeners.TryGetValue(type, out list))
			{
				list = new List<EventCallback>();
				mListeners[type] = list;
			}
			if (!list.Contains(callback)) { list.Add(callback); }
			if (type == CEvent.ENTER_FRAME) { pumpkin.display.FrameTicker.AddEnterFrame(this); }
		}

		public void removeEventListener(string type, EventCallback callback)
		{
			List<EventCallback> list;
			if (mListeners == null || !mListeners.TryGetValue(type, out list)) { return; }
			list.Remove(callback);
			if (list.Count == 0) { removeAllEventListeners(type); }
		}

		public void removeAllEventListeners(string type)
		{
			if (mListeners == null) { return; }
			mListeners.Remove(type);
			if (type == CEvent.ENTER_FRAME) { pumpkin.display.FrameTicker.RemoveEnterFrame(this); }
		}

		public void removeAllEventListeners()
		{
			if (mListeners == null) { return; }
			mListeners.Clear();
			pumpkin.display.FrameTicker.RemoveEnterFrame(this);
		}

		public bool hasEventListener(string type)
		{
			List<EventCallback> list;
			return mListeners != null && mListeners.TryGetValue(type, out list) && list.Count > 0;
		}

		/// <summary>Runs the listeners of the target, then, if the event bubbles, those of each parent.</summary>
		public virtual bool dispatchEvent(CEvent e)
		{
			if (e == null) { return false; }
			e.target = this;
			e.propagationStopped = false;
			Notify(e);
			if (e.bubbles)
			{
				var display = this as pumpkin.display.DisplayObject;
				var p = display == null ? null : display.parent;
				while (p != null && !e.propagationStopped)
				{
					p.Notify(e);
					p = p.parent;
				}
			}
			return true;
		}

		internal void Notify(CEvent e)
		{
			List<EventCallback> list;
			if (mListeners == null || !mListeners.TryGetValue(e.type, out list) || list.Count == 0) { return; }
			e.currentTarget = this;
			foreach (var callback in list.ToArray())
			{
				callback(e);
			}
		}
	}
}
