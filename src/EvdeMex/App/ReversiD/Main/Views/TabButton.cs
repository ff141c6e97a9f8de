/*
 * A tab button built over an asset's base, icon, small icon and frame clips. It animates between a
 * large and a small width: the base is scaled horizontally while the tab and its icons move to
 * stored x positions. Whenever the width changes, AdjustFrame keeps the frame corners and the
 * optional Lilia icon on the right edge. The UIButton drives the icon frame and a small press
 * offset. It also reports taps with this tab through the callback.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
using System;
using pumpkin.display;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

public class TabButton : AppDisplayObjectContainer {
	// ========================================
	public const float SCALE_L = 1.0f;
	/// <summary>
	/// Ratio of the small width to the large width, about 0.895.
	/// </summary>
	public const float SCALE_S = 154.0f / 172.0f;

	// ========================================
	private float mAssetLargeX;
	private float mAssetSmallX;
	private float mIconLargeX;
	private float mIconSmallX;

	private DisplayObjectContainer mNew_mc = null;
	private UIButton mButton = null;
	private MovieClip mFrame_mc = null;
	private MovieClip mIconS_mc = null;
	private MovieClip mIcon_mc = null;
	private MovieClip mBase_mc = null;
	private LiliaIcon mLiliaIcon_mc = null;

	// ========================================
	public TabButton(TabContent content, MovieClip asset, Action<TabButton> callback) : base(asset) {
		TabContent = content;

		InitChildren();
		InitButton(callback);
	}

	public override void Destroy() {
		if(mButton != null) {
			mButton.Destroy();
			mButton = null;
		}
	}

	/// <summary>
	/// Stores the tab's target x for each size. ScaleToLarge and ScaleToSmall move the tab to these
	/// positions.
	/// </summary>
	public void SetX(float largeX, float smallX) {
		mAssetLargeX = largeX;
		mAssetSmallX = smallX;
	}

	public TabContent TabContent {
		get;
		private set;
	}

	#region properties
	public void ResetState() {
		mButton.ResetState();
	}
	

	public float OpenX {
		get;
		set;
	}
	
	public float CloseX {
		get;
		set;
	}

	public bool Enabled {
		get {return mButton.Enabled;}
		set {mButton.Enabled = value;}
	}
	
	public bool Selected {
		get {return mButton.Selected;}
		set {
			// Shows the frame only while selected, then realigns its corners to the current base
			// width.
			mFrame_mc.visible = value;
			mButton.Selected = value;
			AdjustFrame();
		}
	}

	public bool IsNew {
		get { return mNew_mc != null; }
		set {
			if(value) {
				AddNew();
			}else {
				RemoveNew();
			}
		}
	}

	public bool LiliaIconEnabled {
		get { return mLiliaIcon_mc != null; }
		set {
			if(value) {
				AddLiliaIcon();
			}else {
				RemoveLiliaIcon();
			}
		}
	}
	#endregion properties

	/// <summary>
	/// AdjustFrame runs on every tween update so the frame corners follow the base while it widens.
	/// The tab keeps its y and moves to the stored large x.
	/// </summary>
	public void ScaleToLarge(float time = 0.2f) {
		ScaleXTo(mBase_mc, 1.0f, time)
			.OnUpdate( () => { AdjustFrame(); })
			.OnComplete( () => { AdjustFrame(); });

		MoveTo(this, mAssetLargeX, y, time);
		MoveTo(mIcon_mc, mIconLargeX, mIcon_mc.y, time);
		if(ExistSmallIcon) {
			mIcon_mc.visible = true;

			// The small icon is hidden but still moved, so it is already in place for the next
			// ScaleToSmall.
			mIconS_mc.visible = false;
			MoveTo(mIconS_mc, mIconLargeX, mIcon_mc.y, time);
		}
	}

	public void ScaleToSmall(float time = 0.2f) {
		ScaleXTo(mBase_mc, SCALE_S, time)
			.OnUpdate( () => { AdjustFrame(); })
			.OnComplete( () => { AdjustFrame(); });
		
		MoveTo(this, mAssetSmallX, y, time);
		MoveTo(mIcon_mc, mIconSmallX, mIcon_mc.y, time);
		if(ExistSmallIcon) {
			mIconS_mc.visible = true;

			mIcon_mc.visible = false;
			MoveTo(mIconS_mc, mIconSmallX, mIcon_mc.y, time);
		}
	}

	public void UpdateHighlight(bool highlight) {
		if(highlight) {
			mButton.GenerateHighlight(this);
		}else {
			mButton.DestroyHighlight();
		}
	}

	private void InitChildren() {
		mFrame_mc = AsMovieClip(mAsset_mc, "frame_mc");
		mIcon_mc  = AsMovieClip(mAsset_mc, "icon_mc");
		mIconS_mc = AsMovieClip(mAsset_mc, "icon_s_mc");
		mBase_mc  = AsMovieClip(mAsset_mc, "base_mc");

		mIcon_mc.stop();
		mBase_mc.stop();
		mIcon_mc.mouseEnabled = false;
		// Icon centres are taken from the base width at startup. Example: a width of 172 gives 86
		// for large and about 77 for small.
		mIconLargeX = mBase_mc.width * 0.5f;
		mIconSmallX = mBase_mc.width * SCALE_S * 0.5f;

		// An asset without icon_s_mc leaves mIconS_mc null, and every small-icon step checks
		// ExistSmallIcon first.
		if(ExistSmallIcon) {
			mIconS_mc.stop();
			mIconS_mc.visible = false;
			mIconS_mc.mouseEnabled = false;
		}

		mFrame_mc.visible = false;
	}

	private void InitButton(Action<TabButton> callback) {
		mButton = new UIButton(mBase_mc,
		                       (sender) => {
			                       	callback(this);
		                       },
		                       (sender, frame) => {
			// The button state value is used directly as the icon frame, so icon frames must
			// follow the button state order.
			int frameIndex = (int)frame;
			mIcon_mc.gotoAndStop(frameIndex);
			if(ExistSmallIcon) {
				mIconS_mc.gotoAndStop(frameIndex);
			}
			switch(frame) {
				case ButtonStateFrame.NORMAL:
				     mAsset_mc.y = 0.0f;
					break;
				case ButtonStateFrame.HIGHLIGHTED:
				     // A highlighted tab drops its whole asset by 5 units to look pressed; every
				     // other state resets it to 0.
				     mAsset_mc.y = 5.0f;
					break;
				case ButtonStateFrame.DISABLED:
				     mAsset_mc.y = 0.0f;
					break;
				case ButtonStateFrame.SELECTED:
				     mAsset_mc.y = 0.0f;
					break;
			}
		});

		mButton.EnabledFrame = true;
	}

	private void AddNew() {
		// Repeated calls keep a single badge.
		if(mNew_mc != null) {
			return;
		}

		mNew_mc = new NewIcon(NewIconType.TAB);
		addChild(mNew_mc);

		mNew_mc.x = 15;
		mNew_mc.y = 10;
	}

	private void RemoveNew() {
		if(mNew_mc != null) {
			removeChild(mNew_mc);
			mNew_mc = null;
		}
	}

	private void AddLiliaIcon() {
		if(mLiliaIcon_mc != null) {
			return;
		}

		mLiliaIcon_mc = new LiliaIcon();
		addChild(mLiliaIcon_mc);

		mLiliaIcon_mc.y = 37;

		// Removing and re-adding the tab puts it on top of its siblings, so the icon is not
		// covered by neighbouring tabs. This step needs the tab to already have a parent.
		DisplayObjectContainer parent = this.parent;
		parent.removeChild(this);
		parent.addChild(this);

		AdjustFrame();
	}

	private void RemoveLiliaIcon() {
		if(mLiliaIcon_mc != null) {
			mLiliaIcon_mc.Destroy();
			removeChild(mLiliaIcon_mc);
			mLiliaIcon_mc = null;
		}
	}

	private bool ExistSmallIcon { 
		get { return mIconS_mc != null; }
	}

	private void AdjustFrame() {
		MovieClip tr_mc = AsMovieClip(mFrame_mc, "tr_mc");
		MovieClip br_mc = AsMovieClip(mFrame_mc, "br_mc");
		// The width is rounded, then the corners are set 2 units inside it. Example: a width of
		// 153.9 becomes 154, giving x = 152.
		tr_mc.x = UnityEngine.Mathf.Round(mBase_mc.width) - 2;
		br_mc.x = tr_mc.x;

		if(mLiliaIcon_mc != null) {
			// Centres the Lilia icon on the base's right edge.
			mLiliaIcon_mc.x = mBase_mc.width - mLiliaIcon_mc.NormalWidth * 0.5f;
		}
	}
}
}
