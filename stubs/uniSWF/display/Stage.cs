// Stand-in for uniSWF's Stage (not uniSWF's code): the root of a display list, one for each
// MovieClipOverlayCameraBehaviour; the screen's size. Nothing is drawn. For the host (player/,
// tests), which has no pointer: Stage.Find(name) gives the topmost visible object of that name
// on a live stage, and Stage.Tap(name) taps it: MOUSE_DOWN, MOUSE_UP and CLICK dispatched on it
// (they bubble to its parents), the pointer put at its centre first, and a touch ending there shown
// to Unity's Input during the next frame (Input.SimulateTouch). An unnamed clip made from an SWF
// symbol that listens for taps (itself, a part or a parent) is found, listed and tapped by its symbol's name
// (a tab: "TAB_SHOP"); the tap goes to the part that listens. A name no object has is taken as a text
// shown: the topmost visible TextField showing it is found, and a tap goes to what it lies in that listens
// (a list's row, which has no name of its own: "tap 草原").
using System;
using System.Collections.Generic;
using pumpkin.events;
using UnityEngine;

namespace pumpkin.display
{
	public class Stage : DisplayObjectContainer
	{
		private static readonly List<Stage> sStages = new List<Stage>();

		/// <summary>Last pointer position, in stage coordinates.</summary>
		internal static float pointerX;
		internal static float pointerY;

		private DisplayObject mFocus;

		/// <summary>The object keyboard input goes to, or null. Changing it dispatches FOCUS_OUT on the
		/// old one, then FOCUS_IN on the new one.</summary>
		public DisplayObject focus
		{
			get { return mFocus; }
			set
			{
				if (mFocus == value) { return; }
				var old = mFocus;
				mFocus = value;
				if (old != null) { old.dispatchEvent(new FocusEvent(FocusEvent.FOCUS_OUT)); }
				if (value != null && mFocus == value) { value.dispatchEvent(new FocusEvent(FocusEvent.FOCUS_IN)); }
			}
		}

		/// <summary>False while the camera holding this stage takes no mouse or touch input.</summary>
		internal Func<bool> acceptsInput;

		public Stage()
		{
			sStages.Add(this);
			FrameTicker.EnsureHooked();
		}

		public float stageWidth { get { return Screen.width; } }

		public float screenWidth { get { return Screen.width; } }

		public float screenHeight { get { return Screen.height; } }

		public override float mouseX { get { return pointerX; } }

		public override float mouseY { get { return pointerY; } }

		internal void Close() { sStages.Remove(this); }

		/// <summary>True for a stage not closed (its camera not destroyed).</summary>
		internal static bool IsLive(Stage stage) { return stage != null && sStages.Contains(stage); }

		/// <summary>The stages now live, in the order they were made.</summary>
		public static IList<Stage> all { get { return sStages.AsReadOnly(); } }

		/// <summary>The topmost visible object of that name on a live stage whose input is on and that
		/// no locked parent (mouseChildrenEnabled false) hides from the pointer; null if none.</summary>
		public static DisplayObject Find(string name)
		{
			DisplayObject found = null;
			foreach (var s in sStages)
			{
				if (s.acceptsInput != null && !s.acceptsInput()) { continue; }
				var d = FindIn(s, name);
				if (d != null) { found = d; }
			}
			if (found != null || string.IsNullOrEmpty(name)) { return found; }
			foreach (var s in sStages)
			{
				if (s.acceptsInput != null && !s.acceptsInput()) { continue; }
				var d = FindText(s, name);
				if (d != null) { found = d; }
			}
			return found;
		}

		/// <summary>The topmost visible TextField showing that text (a locked parent takes its taps).</summary>
		private static DisplayObject FindText(DisplayObjectContainer container, string text)
		{
			if (!container.visible) { return null; }
			for (int i = container.mChildren.Count - 1; i >= 0; i--)
			{
				var c = container.mChildren[i];
				if (!c.visible) { continue; }
				var field = c as pumpkin.text.TextField;
				if (field != null && field.text == text) { return c; }
				var cc = c as DisplayObjectContainer;
				if (cc != null)
				{
					var d = FindText(cc, text);
					if (d != null) { return d; }
				}
			}
			return null;
		}

		/// <summary>What a tap on a text goes to: what the pointer hits there (the text, or the outermost
		/// parent that keeps its children from the pointer) if it or a parent listens (it bubbles there),
		/// else the nearest part beside it that listens (a row's hit area or button).</summary>
		private static DisplayObject TextTarget(DisplayObject field)
		{
			DisplayObject hit = field;
			for (var a = field.parent; a != null && !(a is Stage); a = a.parent)
			{
				if (!a.mouseChildrenEnabled) { hit = a; }
			}
			for (DisplayObject p = hit; p != null && !(p is Stage); p = p.parent)
			{
				if (Listens(p)) { return hit; }
				var l = Listener(p);
				if (l != null) { return l; }
			}
			return hit;
		}

		private static DisplayObject FindIn(DisplayObjectContainer container, string name)
		{
			if (!container.visible || !container.mouseChildrenEnabled) { return null; }
			for (int i = container.mChildren.Count - 1; i >= 0; i--)
			{
				var c = container.mChildren[i];
				if (!c.visible) { continue; }
				if (NameOf(c) == name && c.mouseEnabled) { return c; }
				var cc = c as DisplayObjectContainer;
				if (cc != null)
				{
					var d = FindIn(cc, name);
					if (d != null) { return d; }
				}
			}
			return null;
		}

		/// <summary>The name the host finds an object by: its own name, or else, for a clip made from an
		/// SWF symbol that listens for taps itself, in a part (a tab's "base_mc") or in a parent it
		/// bubbles to, the symbol's name (e.g. "TAB_SHOP").</summary>
		private static string NameOf(DisplayObject d)
		{
			if (!string.IsNullOrEmpty(d.name)) { return d.name; }
			var c = d as DisplayObjectContainer;
			if (c == null || c.symbolName == null) { return null; }
			if (Listener(c) != null) { return c.symbolName; }
			// A tap on it bubbles to a parent that listens (a popup closed by a tap anywhere).
			for (var p = c.parent; p != null && !(p is Stage); p = p.parent)
			{
				if (Listens(p)) { return c.symbolName; }
			}
			return null;
		}

		private static bool Listens(DisplayObject d)
		{
			return d.hasEventListener(MouseEvent.MOUSE_DOWN) || d.hasEventListener(MouseEvent.MOUSE_UP) || d.hasEventListener(MouseEvent.CLICK);
		}

		/// <summary>The object itself if it listens for taps, else its topmost visible part that does.</summary>
		private static DisplayObject Listener(DisplayObject d)
		{
			if (Listens(d)) { return d; }
			var c = d as DisplayObjectContainer;
			if (c == null || !c.mouseChildrenEnabled) { return null; }
			for (int i = c.mChildren.Count - 1; i >= 0; i--)
			{
				var child = c.mChildren[i];
				if (!child.visible || !child.mouseEnabled) { continue; }
				var l = Listener(child);
				if (l != null) { return l; }
			}
			return null;
		}

		/// <summary>Names of the visible objects on the live stages whose input is on, top first (for the host
		/// to list: what Find can find).</summary>
		public static List<string> VisibleNames()
		{
			var names = new List<string>();
			for (int i = sStages.Count - 1; i >= 0; i--)
			{
				if (sStages[i].acceptsInput != null && !sStages[i].acceptsInput()) { continue; }
				Collect(sStages[i], names);
			}
			return names;
		}

		private static void Collect(DisplayObjectContainer container, List<string> names)
		{
			if (!container.visible || !container.mouseChildrenEnabled) { return; }
			for (int i = container.mChildren.Count - 1; i >= 0; i--)
			{
				var c = container.mChildren[i];
				if (!c.visible) { continue; }
				var n = NameOf(c);
				if (!string.IsNullOrEmpty(n) && c.mouseEnabled && !names.Contains(n)) { names.Add(n); }
				var cc = c as DisplayObjectContainer;
				if (cc != null) { Collect(cc, names); }
			}
		}

		/// <summary>Taps the object Find(name) gives; returns it, or null if there is none.</summary>
		public static DisplayObject Tap(string name)
		{
			var target = Find(name);
			if (target == null) { return null; }
			// Found by its symbol's name: the tap goes to the part that listens; by its text: to what it lies in.
			if (target is pumpkin.text.TextField && target.name != name) { target = TextTarget(target); }
			else if (string.IsNullOrEmpty(target.name)) { target = Listener(target) ?? target; }
			return Tap(target);
		}

		/// <summary>Taps that very object (for a test holding it, where several share a name): the pointer
		/// at its centre, MOUSE_DOWN, MOUSE_UP and CLICK on it (on its topmost part that listens if it doesn't
		/// itself, as a finger there would hit that part first), and the touch ending there next frame.</summary>
		public static DisplayObject Tap(DisplayObject target)
		{
			if (!Listens(target)) { target = Listener(target) ?? target; }
			var r = target.getBounds(null);
			pointerX = r.x + r.width / 2f;
			pointerY = r.y + r.height / 2f;
			foreach (var type in new[] { MouseEvent.MOUSE_DOWN, MouseEvent.MOUSE_UP, MouseEvent.CLICK })
			{
				try
				{
					target.dispatchEvent(new MouseEvent(type));
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			// Buttons that follow the finger through Unity's Input (UIButton's tracker) see the touch
			// end on the next frame, at the same point (Unity's screen y runs up).
			Input.SimulateTouch(new Vector2(pointerX, Screen.height - pointerY), TouchPhase.Ended);
			return target;
		}
	}
}
