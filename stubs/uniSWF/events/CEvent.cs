// Stand-in for uniSWF's events (not uniSWF's code): an event has a type, the object it was
// dispatched on (target) and the one whose listeners run now (currentTarget); bubbling events go on
// to the parents after the target.
namespace pumpkin.events
{
	public class CEvent
	{
		public const string ENTER_FRAME = "enterFrame";
		public const string ADDED_TO_STAGE = "addedToStage";

		public string type;
		public bool bubbles;
		public object target;
		public object currentTarget;

		internal bool propagationStopped;

		public CEvent(string type, bool bubbles = false)
		{
			this.type = type;
			this.bubbles = bubbles;
		}

		/// <summary>Ends the event here: no further parent gets it.</summary>
		public void cancel() { propagationStopped = true; }

		public override string ToString() { return "[CEvent type=" + type + "]"; }
	}

	/// <summary>A tap: MOUSE_DOWN, MOUSE_UP then CLICK dispatched on the tapped object; they bubble.</summary>
	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_MOVE = "mouseMove";

		public MouseEvent(string type, bool bubbles = true) : base(type, bubbles) { }
	}

	public class FocusEvent : CEvent
	{
		public const string FOCUS_IN = "focusIn";
		public const string FOCUS_OUT = "focusOut";

		public FocusEvent(string type, bool bubbles = true) : base(type, bubbles) { }
	}

	public class Event : CEvent
	{
		public Event(string type, bool bubbles = false) : base(type, bubbles) { }
	}
}
