// Stand-in for uniSWF's MovieClip and Sprite (not uniSWF's code). Art is missing: a clip made
// from an SWF symbol ("path.swf:Symbol", or the swf and the symbol apart) is a blank placeholder
// (100 px square, or the art's size where a screen's layout rests on it) whose named parts are
// made blank when asked for (see DisplayObjectContainer.getChildByName).
// The playhead is kept as numbers and names: frames run 1..totalFrames, where totalFrames grows to
// the highest frame asked for; a label the clip doesn't know is kept as a name and given the next
// frame. A playing clip moves one frame each frame of the Unity stand-in's loop.
using System.Collections.Generic;

namespace pumpkin.display
{
	public class Sprite : DisplayObjectContainer
	{
	}

	public class MovieClip : Sprite
	{
		private int mCurrentFrame = 1;
		private int mTotalFrames = 1;
		private Dictionary<string, int> mLabels;
		private bool mPlaying;

		public bool looping = true;

		public MovieClip() { }

		/// <summary>The size of a symbol's missing art: a blank box, so that layouts that divide by a clip's
		/// size (tiling, fitting) stay finite.</summary>
		public const float PLACEHOLDER_SIZE = 100f;

		/// <summary>The art's size of the symbols whose blank the game fits to the screen's width and whose
		/// height it then takes from its design frame (1024 wide): a 100-px blank would be scaled to many
		/// times the screen. The purchase list's footer: PurchaseViewFooter.PSD_UNLIMITED_FOOTER_HEIGHT.</summary>
		private static readonly Dictionary<string, float[]> sSymbolSizes = new Dictionary<string, float[]>
		{
			{ "PurchaseViewFooter", new[] { 1024f, 365f } },
		};

		public MovieClip(string symbolPath)
		{
			isPlaceholder = true;
			symbolName = symbolPath == null ? null : symbolPath.Substring(symbolPath.LastIndexOf(':') + 1);
			float[] size;
			if (symbolName == null || !sSymbolSizes.TryGetValue(symbolName, out size)) { size = new[] { PLACEHOLDER_SIZE, PLACEHOLDER_SIZE }; }
			ExtendContent(0f, 0f, size[0], size[1]);
		}

		public MovieClip(string swf, string symbolName) : this(swf + ":" + symbolName) { }

		public int currentFrame { get { return mCurrentFrame; } }

		public int totalFrames { get { return mTotalFrames; } }

		public string currentLabel
		{
			get
			{
				if (mLabels == null) { return null; }
				foreach (var pair in mLabels)
				{
					if (pair.Value == mCurrentFrame) { return pair.Key; }
				}
				return null;
			}
		}

		private int FrameOf(string label)
		{
			if (mLabels == null) { mLabels = new Dictionary<string, int>(); }
			int frame;
			if (!mLabels.TryGetValue(label, out frame))
			{
				frame = ++mTotalFrames;
				mLabels[label] = frame;
			}
			return frame;
		}

		private void Go(int frame)
		{
			if (frame < 1) { frame = 1; }
			if (frame > mTotalFrames) { mTotalFrames = frame; }
			mCurrentFrame = frame;
		}

		public void gotoAndStop(int frame) { Go(frame); stop(); }

		public void gotoAndStop(string label) { Go(FrameOf(label)); stop(); }

		public void gotoAndPlay(int frame) { Go(frame); play(); }

		public void gotoAndPlay(string label) { Go(FrameOf(label)); play(); }

		public void play()
		{
			mPlaying = true;
			FrameTicker.AddPlaying(this);
		}

		public void stop()
		{
			mPlaying = false;
		}

		/// <summary>Stops this clip and every clip inside it.</summary>
		public void stopAll()
		{
			stop();
			StopChildren(this);
		}

		private static void StopChildren(DisplayObjectContainer container)
		{
			foreach (var c in container.mChildren)
			{
				var mc = c as MovieClip;
				if (mc != null) { mc.stop(); }
				var cc = c as DisplayObjectContainer;
				if (cc != null) { StopChildren(cc); }
			}
		}

		/// <summary>One frame of the loop; false once the clip need not be advanced any more.</summary>
		internal bool Advance()
		{
			// A one-frame clip has nowhere to go: it leaves the loop until asked to play again.
			if (!mPlaying || mTotalFrames <= 1) { return false; }
			if (mCurrentFrame < mTotalFrames) { mCurrentFrame++; }
			else if (looping) { mCurrentFrame = 1; }
			else { mPlaying = false; }
			return mPlaying;
		}
	}

	/// <summary>A clip drawn with a scale-9 grid; here a blank placeholder like any clip.</summary>
	public class Scale9MovieClip : MovieClip
	{
		public Scale9MovieClip(string symbolPath) : base(symbolPath) { }
	}

	public class SimpleButton : DisplayObjectContainer
	{
	}
}
