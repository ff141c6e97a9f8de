// Stand-in for uniSWF's Stage (not uniSWF's code): the root of a display list, one for each
// MovieClipOverlayCameraBehaviour; the screen's size. Nothing is drawn. For the host (player/,
// tests), which has no pointer: Stage.Find(name) gives the topmost visible object of that name
// on a live stage, and Stage.Tap(name) taps it as a finger at its centre would: the tap reaches the
// topmost object there that takes touches (MOUSE_DOWN, MOUSE_UP and CLICK dispatched on it; they bubble
// to its parents), the pointer put at that point first, and a touch ending there shown to Unity's Input
// during the next frame (Input.SimulateTouch). Art is missing, so blank parts have no place of their own:
// what lies over the object is what code lays there, an unnamed part that its parent puts over it and that
// listens (an input field's button) or a mouse-enabled cover of the whole screen (a modal's background).
// "NAME N" (N a number) is the N-th of several objects of that name, in the order VisibleNames lists them
// (a repeat listed as "NAME N"). An unnamed clip made from an SWF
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
		/// no locked parent (mouseChildrenEnabled false) hides from the pointer, else the topmost visible
		/// TextField showing that text; "NAME N": the N-th of them; null if none.</summary>
		public static DisplayObject Find(string name)
		{
			var all = FindAll(name, FindIn);
			if (all.Count == 0 && !string.IsNullOrEmpty(name)) { all = FindAll(name, FindText); }
			if (all.Count > 0) { return all[0]; }
			int n;
			var space = (name ?? string.Empty).LastIndexOf(' ');
			if (space <= 0 || !int.TryParse(name.Substring(space + 1), out n) || n < 1) { return null; }
			name = name.Substring(0, space);
			all = FindAll(name, FindIn);
			if (all.Count == 0) { all = FindAll(name, FindText); }
			return n <= all.Count ? all[n - 1] : null;
		}

		/// <summary>Every match on the live stages whose input is on, top first (the topmost stage first).</summary>
		private static List<DisplayObject> FindAll(string name, Action<DisplayObjectContainer, string, List<DisplayObject>> find)
		{
			var found = new List<DisplayObject>();
			for (int i = sStages.Count - 1; i >= 0; i--)
			{
				if (sStages[i].acceptsInput != null && !sStages[i].acceptsInput()) { continue; }
				find(sStages[i], name, found);
			}
			return found;
		}

		/// <summary>The visible TextFields showing that text, top first (a locked parent takes their taps).</summary>
		private static void FindText(DisplayObjectContainer container, string text, List<DisplayObject> found)
		{
			if (!container.visible) { return; }
			for (int i = container.mChildren.Count - 1; i >= 0; i--)
			{
				var c = container.mChildren[i];
				if (!c.visible) { continue; }
				var field = c as pumpkin.text.TextField;
				if (field != null && field.text == text) { found.Add(c); }
				var cc = c as DisplayObjectContainer;
				if (cc != null) { FindText(cc, text, found); }
			}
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

		private static void FindIn(DisplayObjectContainer container, string name, List<DisplayObject> found)
		{
			if (!container.visible || !container.mouseChildrenEnabled) { return; }
			for (int i = container.mChildren.Count - 1; i >= 0; i--)
			{
				var c = container.mChildren[i];
				if (!c.visible) { continue; }
				if (NameOf(c) == name && c.mouseEnabled) { found.Add(c); }
				var cc = c as DisplayObjectContainer;
				if (cc != null) { FindIn(cc, name, found); }
			}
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
		/// to list: what Find can find); the N-th object of a name (N from 2) as "NAME N".</summary>
		public static List<string> VisibleNames()
		{
			var names = new List<string>();
			var counts = new Dictionary<string, int>();
			for (int i = sStages.Count - 1; i >= 0; i--)
			{
				if (sStages[i].acceptsInput != null && !sStages[i].acceptsInput()) { continue; }
				Collect(sStages[i], names, counts);
			}
			return names;
		}

		private static void Collect(DisplayObjectContainer container, List<string> names, Dictionary<string, int> counts)
		{
			if (!container.visible || !container.mouseChildrenEnabled) { return; }
			for (int i = container.mChildren.Count - 1; i >= 0; i--)
			{
				var c = container.mChildren[i];
				if (!c.visible) { continue; }
				var n = NameOf(c);
				if (!string.IsNullOrEmpty(n) && c.mouseEnabled)
				{
					int seen;
					counts.TryGetValue(n, out seen);
					counts[n] = ++seen;
					names.Add(seen == 1 ? n : n + " " + seen);
				}
				var cc = c as DisplayObjectContainer;
				if (cc != null) { Collect(cc, names, counts); }
			}
		}

		/// <summary>Taps the object Find(name) gives; returns what the tap reached, or null if there is none.</summary>
		public static DisplayObject Tap(string name)
		{
			var target = Find(name);
			if (target == null) { return null; }
			// Found by its symbol's name: the tap goes to the part that listens; by its text: to what it lies in.
			var own = NameOf(target);
			if (target is pumpkin.text.TextField && (own == null || own != name && !name.StartsWith(own + " "))) { target = TextTarget(target); }
			else if (string.IsNullOrEmpty(target.name)) { target = Listener(target) ?? target; }
			return Tap(target);
		}

		/// <summary>Taps that very object (for a test holding it, where several share a name) as a finger at
		/// its centre: MOUSE_DOWN, MOUSE_UP and CLICK on what lies over it there and takes touches (see Over),
		/// else on it (on its topmost part that listens if it doesn't itself, as a finger there would hit that
		/// part first), and the touch ending there next frame; returns what the tap reached.</summary>
		public static DisplayObject Tap(DisplayObject target)
		{
			var r = target.getBounds(null);
			pointerX = r.x + r.width / 2f;
			pointerY = r.y + r.height / 2f;
			bool reached = false;
			var over = target.stage == null ? null : Over(target.stage, target, true, ref reached);
			if (over != null) { target = over; }
			else if (!Listens(target))
			{
				target = Listener(target) ?? target;
				r = target.getBounds(null);
				pointerX = r.x + r.width / 2f;
				pointerY = r.y + r.height / 2f;
			}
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

		/// <summary>What a finger at the pointer touches above the target, top first, before reaching it; null
		/// if nothing. Art is missing, so blank parts have no place of their own; what takes touches there is
		/// what code lays over the target, by what it draws itself there: an unnamed part that listens, which the
		/// target's parent puts over it (an input field's button), or a cover of the whole screen (a modal's
		/// background, a locked screen's cover).</summary>
		private static DisplayObject Over(DisplayObjectContainer container, DisplayObject target, bool touchable, ref bool reached)
		{
			for (int i = container.mChildren.Count - 1; i >= 0; i--)
			{
				var c = container.mChildren[i];
				if (c == target) { reached = true; return null; }
				if (!c.visible) { continue; }
				var cc = c as DisplayObjectContainer;
				if (cc != null)
				{
					var d = Over(cc, target, touchable && cc.mouseChildrenEnabled, ref reached);
					if (d != null || reached) { return d; }
				}
				if (!touchable || !c.mouseEnabled || !c.hasContent) { continue; }
				var m = c.getFullMatrix();
				var a = m.transformPoint(new Vector2(c.contentXMin, c.contentYMin));
				var b = m.transformPoint(new Vector2(c.contentXMax, c.contentYMax));
				if (c.mParent == target.mParent && string.IsNullOrEmpty(c.name) && Listens(c)
					&& pointerX >= Math.Min(a.x, b.x) && pointerX <= Math.Max(a.x, b.x) && pointerY >= Math.Min(a.y, b.y) && pointerY <= Math.Max(a.y, b.y)) { return c; }
				// A cover of the whole screen.
				if (Math.Min(a.x, b.x) <= 0f && Math.Min(a.y, b.y) <= 0f && Math.Max(a.x, b.x) >= Screen.width && Math.Max(a.y, b.y) >= Screen.height) { return c; }
			}
			return null;
		}
	}
}
