// Stand-in for uniSWF's DisplayObjectContainer (not uniSWF's code): an ordered list of children
// (index 0 at the back), each with one parent. ADDED_TO_STAGE goes to the child and all its
// descendants when it joins a stage.
using System;
using System.Collections.Generic;
using pumpkin.events;

namespace pumpkin.display
{
	public class DisplayObjectContainer : DisplayObject
	{
		internal readonly List<DisplayObject> mChildren = new List<DisplayObject>();

		public bool mouseChildrenEnabled = true;

		/// <summary>True for a clip made from an SWF symbol (art missing) and the blanks made in it: a
		/// named child asked of it that it doesn't hold is made blank and kept.</summary>
		internal bool isPlaceholder;

		/// <summary>The SWF symbol a clip was made from ("TAB_SHOP" of "x.swf:TAB_SHOP"), or null; the
		/// host's Stage.Find/Tap also take it as the name of an unnamed clip.</summary>
		internal string symbolName;

		public int numChildren { get { return mChildren.Count; } }

		public DisplayObject addChild(DisplayObject child)
		{
			return addChildAt(child, mChildren.Count);
		}

		/// <summary>An index past either end is taken as the nearest end. A null child is nothing added: the
		/// game adds one knowingly (FriendApplyAlert.AddUserInfo's thumbnail, made later by AddCard).</summary>
		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child == null) { return null; }
			if (child == this) { throw new ArgumentException("An object cannot be added to itself."); }
			for (DisplayObject p = this; p != null; p = p.mParent)
			{
				if (p == child) { throw new ArgumentException("An object cannot be added to its own descendant."); }
			}
			if (child.mParent == this)
			{
				mChildren.Remove(child);
				mChildren.Insert(Math.Max(0, Math.Min(index, mChildren.Count)), child);
				return child;
			}
			if (child.mParent != null) { child.mParent.removeChild(child); }

			mChildren.Insert(Math.Max(0, Math.Min(index, mChildren.Count)), child);
			child.mParent = this;
			if (stage != null) { BroadcastStage(child, CEvent.ADDED_TO_STAGE); }
			return child;
		}

		public DisplayObject removeChild(DisplayObject child)
		{
			if (child == null || child.mParent != this) { return child; }
			mChildren.Remove(child);
			child.mParent = null;
			return child;
		}

		public DisplayObject removeChildAt(int index)
		{
			if (index < 0 || index >= mChildren.Count) { return null; }
			return removeChild(mChildren[index]);
		}

		public void removeAllChildren()
		{
			while (mChildren.Count > 0)
			{
				removeChild(mChildren[mChildren.Count - 1]);
			}
		}

		public DisplayObject getChildAt(int index)
		{
			return index >= 0 && index < mChildren.Count ? mChildren[index] : null;
		}

		public T getChildAt<T>(int index) where T : DisplayObject
		{
			return getChildAt(index) as T;
		}

		public int getChildIndex(DisplayObject child)
		{
			return mChildren.IndexOf(child);
		}

		public void setChildIndex(DisplayObject child, int index)
		{
			if (child == null || child.mParent != this) { return; }
			mChildren.Remove(child);
			mChildren.Insert(Math.Max(0, Math.Min(index, mChildren.Count)), child);
		}

		public override DisplayObject getChildByName(string name)
		{
			return getChildByName<DisplayObject>(name);
		}

		public override T getChildByName<T>(string name)
		{
			foreach (var c in mChildren)
			{
				if (c.name == name) { return c as T; }
			}
			if (!isPlaceholder || name == null) { return null; }

			// Art is missing: the named part is made blank on first request and kept.
			DisplayObject blank;
			if (typeof(T).IsAssignableFrom(typeof(MovieClip)))
			{
				blank = new MovieClip();
				blank.ExtendContent(0f, 0f, MovieClip.PLACEHOLDER_SIZE, MovieClip.PLACEHOLDER_SIZE);
			}
			else if (!typeof(T).IsAbstract && typeof(T).GetConstructor(Type.EmptyTypes) != null)
			{
				blank = (DisplayObject)Activator.CreateInstance(typeof(T));
			}
			else
			{
				return null;
			}
			var container = blank as DisplayObjectContainer;
			if (container != null) { container.isPlaceholder = true; }
			blank.name = name;
			addChild(blank);
			return blank as T;
		}

		internal override bool LocalBounds(out float xMin, out float yMin, out float xMax, out float yMax)
		{
			bool any = base.LocalBounds(out xMin, out yMin, out xMax, out yMax);
			foreach (var c in mChildren)
			{
				float x0, y0, x1, y1;
				if (!c.BoundsIn(c.getMatrix(), out x0, out y0, out x1, out y1)) { continue; }
				if (!any)
				{
					xMin = x0; yMin = y0; xMax = x1; yMax = y1;
					any = true;
					continue;
				}
				xMin = Math.Min(xMin, x0); yMin = Math.Min(yMin, y0);
				xMax = Math.Max(xMax, x1); yMax = Math.Max(yMax, y1);
			}
			return any;
		}

		private static void BroadcastStage(DisplayObject d, string type)
		{
			d.dispatchEvent(new CEvent(type, false));
			var container = d as DisplayObjectContainer;
			if (container == null) { return; }
			foreach (var c in container.mChildren.ToArray())
			{
				BroadcastStage(c, type);
			}
		}
	}
}
