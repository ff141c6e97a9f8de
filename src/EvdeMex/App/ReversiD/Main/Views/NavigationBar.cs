/*
 * Builds a stage-wide top bar from the embedded "NavigationBar" clip, with a title and back-button
 * area on the left, a subtitle, an optional right-hand item and an optional header frame. The
 * constructor calls AddChildren, InitButton and Layout in that order, so a subclass overriding
 * AddChildren runs during base construction and can place its default right item there. Pressing
 * the left area passes the bar itself to the constructor's callback. Title, Hidden, IsBackable and
 * HiddenBackButton share title and button state, so setting one can change or block another.
 */
using System;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Main.Interfaces;
using pumpkin.display;
using EvdeMex.App.ReversiD.UIControls;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class NavigationBar : AppDisplayObjectContainer
	{
		/// <summary>
		/// Title x when the back button is not shown; TITLE_X_2 is used when it is. IsBackable and
		/// AddTitle set the title's x from these constants.
		/// </summary>
		private const float TITLE_X_1 = 10f;

		private const float TITLE_X_2 = 120f;

		protected MovieClip mContainer_mc;

		protected NavigationBarTitle mTitle_mc;

		protected NavigationBarSubTitle mSubTitle_mc;

		protected MovieClip mBack_btn;

		protected MovieClip mBase_mc;

		private Action<NavigationBar> mSelectedCallback;

		private bool mHidden;

		private bool mDestroy;

		private UIButton mButton;

		private MovieClip mLeft_mc;

		protected AppDisplayObjectContainer mDetail_mc;

		protected NavigationBarRightItem mRightItem_mc;

		private NavigationBarHeaderFrameView mHeaderFrame_mc;

		private NavigationBarStyle mStyle = NavigationBarStyle.BROWN;

		public bool Locked
		{
			get;
			private set;
		}

		public NavigationBarStyle Style
		{
			get
			{
				return this.mStyle;
			}
			set
			{
				// UNKNOWN leaves the style unchanged. Any other value is cast to an int and used
				// as the base clip's frame number; a value past totalFrames falls back to frame 1,
				// so value 4 on a 3-frame clip shows frame 1.
				if (value == NavigationBarStyle.UNKNOWN)
				{
					return;
				}
				this.mStyle = value;
				int num = (int)this.mStyle;
				this.mBase_mc.gotoAndStop((num <= this.mBase_mc.totalFrames) ? num : 1);
				this.mTitle_mc.Asset.x = 0f;
			}
		}

		public bool ShadowHidden
		{
			set
			{
				AppDisplayObjectContainer.AsMovieClip(this.mBase_mc, "shadow_mc").visible = !value;
			}
		}

		public NavigationBarTitleIcon TitleIcon
		{
			get
			{
				return this.mTitle_mc.Icon;
			}
			set
			{
				this.mTitle_mc.UpdateIcon(value);
			}
		}

		public Color TitleColor
		{
			get
			{
				return this.mTitle_mc.TitleColor;
			}
			set
			{
				this.mTitle_mc.TitleColor = value;
			}
		}

		public virtual bool IsBackable
		{
			get
			{
				return this.mButton.Enabled;
			}
			set
			{
				// Once the back button is hidden this setter does nothing. Otherwise the title
				// moves to x 120 to clear the visible button, or back to x 10 without it.
				if (this.HiddenBackButton)
				{
					return;
				}
				this.mButton.Enabled = value;
				this.mBack_btn.visible = value;
				this.mTitle_mc.x = (value ? TITLE_X_2 : TITLE_X_1);
			}
		}

		public string SubTitle
		{
			get
			{
				return "TODO";
			}
			set
			{
				this.mSubTitle_mc.Text = value;
			}
		}

		public string Title
		{
			get
			{
				return this.mTitle_mc.Text;
			}
			set
			{
				// A null title empties the text and hides both the title and the whole bar asset.
				// Any non-null value, even an empty string, shows them again.
				if (value == null)
				{
					this.mTitle_mc.Text = string.Empty;
					this.Hidden = true;
					return;
				}
				this.mTitle_mc.Text = value;
				this.Hidden = false;
			}
		}

		public bool Hidden
		{
			get
			{
				return this.mHidden;
			}
			set
			{
				this.mHidden = value;
				this.mTitle_mc.visible = !this.mHidden;
				this.mAsset_mc.visible = !this.mHidden;
			}
		}

		public bool HiddenBackButton
		{
			get
			{
				// Read from the button's x scale, which the setter drives to exactly 0 or 1.
				return this.mBack_btn.scaleX == 0f;
			}
			set
			{
				// Hiding also locks the bar, and showing the button again does not unlock it.
				if (value)
				{
					Lock(true);
				}
				this.Scale(this.mBack_btn, (!value) ? 1 : 0);
			}
		}

		public bool HiddenDetail
		{
			get
			{
				return !this.mDetail_mc.visible;
			}
			set
			{
				this.mDetail_mc.visible = !value;
			}
		}

		public float ResizedScale
		{
			get
			{
				return this.mAsset_mc.scaleX;
			}
		}

		public float BaseHeight
		{
			get
			{
				if (this.mHeaderFrame_mc == null)
				{
					// With no header frame the bar reports the fixed layout height.
					return LayoutUtils.NAV_BAR_H;
				}
				// Bottom edge of the header frame minus its shadow: y 100, height 50 and shadow
				// offset 6 give 144.
				return this.mHeaderFrame_mc.Asset.y + this.mHeaderFrame_mc.height - (float)this.mHeaderFrame_mc.ShadowOffset;
			}
		}

		public NavigationBar(Action<NavigationBar> selectedCallback)
		{
			this.mSelectedCallback = selectedCallback;
			this.AddChildren();
			this.InitButton();
			this.Layout();
		}

		public override void Destroy()
		{
			// Calls after the first are ignored.
			if (this.mDestroy)
			{
				return;
			}
			this.mDestroy = true;
			this.mTitle_mc.Destroy();
			this.mSubTitle_mc.Destroy();
			this.mButton.Destroy();
			// Destroys and detaches the right item before the base teardown runs.
			this.RemoveRightItem();
			base.Destroy();
		}

		public virtual void UpdateUserData(ILoginUser user)
		{
		}

		public override void Lock(bool isLock)
		{
			base.Lock(isLock);
			this.Locked = isLock;
		}

		public void Animate()
		{
			// Places the asset one full height above its resting spot, then tweens it down to y 0
			// with easeOutExpo.
			this.mAsset_mc.y = -this.mAsset_mc.height;
			this.MoveTo(this.mAsset_mc, this.mAsset_mc.x, 0f, 0.15f, 0f, false, "easeOutExpo");
		}

		public void SetRightItem(NavigationBarRightItem newItem_mc = null, float y = 12f)
		{
			// The old item is destroyed before the new one is chosen. A null argument falls back
			// to the subclass default, and if that is also null the bar is left with no right
			// item.
			this.RemoveRightItem();
			newItem_mc = (newItem_mc ?? this.CreateDefaultRightBarItem());
			if (newItem_mc == null)
			{
				return;
			}
			newItem_mc.y = y;
			this.mRightItem_mc = newItem_mc;
			// The item goes into the detail container, so HiddenDetail hides it too.
			this.mDetail_mc.addChild(this.mRightItem_mc);
		}

		public T GetRightBarItem<T>() where T : NavigationBarRightItem
		{
			if (this.mRightItem_mc == null)
			{
				return null;
			}
			// Returns null both when no item is set and when the item is of another type.
			return this.mRightItem_mc as T;
		}

		public void SetHeaderFrame(INavigationBarHeaderFrameDetail detail_mc)
		{
			if (this.mHeaderFrame_mc != null)
			{
				base.removeChild(this.mHeaderFrame_mc);
				this.mHeaderFrame_mc = null;
			}
			// Passing null only removes the current frame.
			if (detail_mc == null)
			{
				return;
			}
			this.mHeaderFrame_mc = new NavigationBarHeaderFrameView(detail_mc);
			base.addChild(this.mHeaderFrame_mc);
		}

		protected override void Layout()
		{
			// The asset is scaled to stage width first, and ResizedScale reports that resulting x
			// scale.
			LayoutUtils.FitToStageWidth(this.mAsset_mc);
			base.Layout();
		}

		protected virtual NavigationBarRightItem CreateDefaultRightBarItem()
		{
			return null;
		}

		protected virtual void AddChildren()
		{
			this.mAsset_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "NavigationBar");
			base.addChild(this.mAsset_mc);
			this.mContainer_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "container_mc");
			this.mBase_mc = AppDisplayObjectContainer.AsMovieClip(this.mContainer_mc, "base_mc");
			this.mBase_mc.stop();
			this.mLeft_mc = AppDisplayObjectContainer.AsMovieClip(this.mContainer_mc, "left_mc");
			this.mBack_btn = AppDisplayObjectContainer.AsMovieClip(this.mLeft_mc, "back_btn");
			// The transparent hit area is stretched to the bar's width after the asset is added,
			// widening what the left button responds to.
			MovieClip movieClip = AppDisplayObjectContainer.AsMovieClip(this.mLeft_mc, "btnArea_mc");
			movieClip.alpha = 0f;
			movieClip.width = base.width;
			this.AddTitle();
			this.mDetail_mc = new AppDisplayObjectContainer();
			this.mContainer_mc.addChild(this.mDetail_mc);
			this.mSubTitle_mc = new NavigationBarSubTitle(AppDisplayObjectContainer.AsMovieClip(this.mContainer_mc, "subTitle_mc"));
			this.mContainer_mc.addChild(this.mSubTitle_mc);
		}

		protected void RemoveRightItem()
		{
			if (this.mRightItem_mc != null)
			{
				this.mRightItem_mc.Destroy();
				this.mDetail_mc.removeChild(this.mRightItem_mc);
				this.mRightItem_mc = null;
			}
		}

		private void AddTitle()
		{
			this.mTitle_mc = new NavigationBarTitle();
			this.mTitle_mc.x = TITLE_X_1;
			this.mTitle_mc.y = 0f;
			this.mLeft_mc.addChild(this.mTitle_mc);
		}

		private void InitButton()
		{
			// The whole left clip, including title and back button, acts as one button.
			this.mButton = new UIButton(this.mLeft_mc, delegate(UIButton sender)
			{
				this.mSelectedCallback(this);
			}, null);
			// A white disabled colour leaves the area untinted when IsBackable turns the button
			// off.
			this.mButton.DisabledColor = Color.white;
		}
	}
}
