/*
 * Pops up a card action menu with power-up, evolution and sale buttons, an optional notification
 * button, and a close button. Show picks the asset frame with or without notification, using the
 * flag from SetEnableNotificationButton. It moves the three main buttons to that frame's y,
 * installs this showing's callbacks, and slides the menu up into place while fading it in. Hide
 * and the close button clear every callback and hide the asset, so presses after hiding reach
 * nothing. Each button lambda reads its callback field at press time, which lets every Show swap
 * them.
 */
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class CardDetailViewMenu : AppDisplayObjectContainer
	{
		/// <summary>
		/// Y position of the three main buttons in frame 1, the layout without notification, and in
		/// frame 2, the layout with it.
		/// </summary>
		private static readonly float FRAME1_BUTTON_Y		= 204.0f;
		private static readonly float FRAME2_BUTTON_Y		= 103.0f;
		/// <summary>
		/// The values are the asset's frame numbers.
		/// </summary>
		private enum MenuTypes
		{
			POWERUP_EVOL_SALE							= 1,
			POWERUP_EVOL_SALE_NOTIFICATION				= 2,
		}

		private UIShiftDownButton						mPowerupButton;
		private UIShiftDownButton						mEvolutionButton;
		private UIShiftDownButton						mSaleButton;
		private UIShiftDownButton						mNotificationButton;
		private UIShiftDownButton						mCloseButton;
		private System.Action							OnPowerupButtonCallback;
		private System.Action							OnEvolutionButtonCallback;
		private System.Action							OnSaleButtonCallback;
		private System.Action							OnNotificationButtonCallback;
		private float									mDefaultPositionY;
		private bool									mNotificationEnabled;

		public CardDetailViewMenu(MovieClip asset) : base(asset)
		{
			Hide();
			AddChildren();
			Layout();

			// Recorded at construction and used as the resting position that every show animation
			// returns to.
			mDefaultPositionY							= mAsset_mc.y;
		}

		public bool IsVisible
		{
			get
			{
				return mAsset_mc.visible;
			}
		}

        public override void Destroy()
        {
            mPowerupButton.Destroy();
            mEvolutionButton.Destroy();
            mSaleButton.Destroy();
            mNotificationButton.Destroy();
            mCloseButton.Destroy();
            base.Destroy();
        }

        public void Show(System.Action powerUpCallback, System.Action evolutionCallback, System.Action saleCallback, System.Action notificationCallback)
		{
			// A Show while the menu is visible is ignored, keeping the earlier callbacks and not
			// restarting the animation.
			if (IsVisible)
				return;

			// The notification flag is read here, so SetEnableNotificationButton must be called
			// before Show to affect this showing.
			var menuType									= mNotificationEnabled ? MenuTypes.POWERUP_EVOL_SALE_NOTIFICATION : MenuTypes.POWERUP_EVOL_SALE;
			UpdateFrame(menuType);

			// Old callbacks are cleared before the new ones are set. Passing null for any of them
			// leaves that button inert.
			DisposeButtonEvents();

			OnPowerupButtonCallback							= powerUpCallback;
			OnEvolutionButtonCallback						= evolutionCallback;
			OnSaleButtonCallback							= saleCallback;
			OnNotificationButtonCallback					= notificationCallback;

			mAsset_mc.visible								= true;

			ShowAnimation();
		}

		public void Hide()
		{
			DisposeButtonEvents();

			mAsset_mc.visible								= false;
		}

		public void SetEnablePowerupButton(bool enabled)
		{
			SetEnableMenuButton(mPowerupButton, enabled);
		}

		public void SetEnableEvolutionButton(bool enabled)
		{
			SetEnableMenuButton(mEvolutionButton, enabled);
		}

		public void SetEnableSaleButton(bool enabled)
		{
			SetEnableMenuButton(mSaleButton, enabled);
		}

		/// <summary>
		/// Only records the flag; the next Show uses it.
		/// </summary>
		public void SetEnableNotificationButton(bool enabled)
		{
			mNotificationEnabled							= enabled;
		}

		private void UpdateFrame(MenuTypes menuType)
		{
			(mAsset_mc as MovieClip).gotoAndStop((int)menuType);

			switch(menuType)
			{
				case MenuTypes.POWERUP_EVOL_SALE:
					mPowerupButton.SetY(FRAME1_BUTTON_Y);
					mEvolutionButton.SetY(FRAME1_BUTTON_Y);
					mSaleButton.SetY(FRAME1_BUTTON_Y);
					break;
				case MenuTypes.POWERUP_EVOL_SALE_NOTIFICATION:
					mPowerupButton.SetY(FRAME2_BUTTON_Y);
					mEvolutionButton.SetY(FRAME2_BUTTON_Y);
					mSaleButton.SetY(FRAME2_BUTTON_Y);
					break;
			}
		}

		private void AddChildren()
		{
			(mAsset_mc as MovieClip).gotoAndStop(2);
			AddPowerupButton();
			AddEvolutionButton();
			AddSaleButton();
			AddNotificationButton();
			AddCloseButton();
		}

		private void AddPowerupButton()
		{
			MovieClip asset									= AsMovieClip(mAsset_mc, "menu_powerup_btn");
			mPowerupButton									= new UIShiftDownButton(asset, sender => {if (OnPowerupButtonCallback != null) OnPowerupButtonCallback();});
		}

		private void AddEvolutionButton()
		{
			MovieClip asset									= AsMovieClip(mAsset_mc, "menu_evolution_btn");
			mEvolutionButton								= new UIShiftDownButton(asset, sender => {if (OnEvolutionButtonCallback != null) OnEvolutionButtonCallback();});
		}

		private void AddSaleButton()
		{
			MovieClip asset									= AsMovieClip(mAsset_mc, "menu_sale_btn");
			mSaleButton										= new UIShiftDownButton(asset, sender => {if (OnSaleButtonCallback != null) OnSaleButtonCallback();});
		}

		private void AddNotificationButton()
		{
			MovieClip asset									= AsMovieClip(mAsset_mc, "menu_notification_btn");
			mNotificationButton								= new UIShiftDownButton(asset, sender => {if (OnNotificationButtonCallback != null) OnNotificationButtonCallback();});
		}

		private void AddCloseButton()
		{
			MovieClip asset									= AsMovieClip(mAsset_mc, "menu_close_btn");
			// Close only hides the menu and calls no caller callback.
			mCloseButton									= new UIShiftDownButton(asset, sender => {Hide();});
		}

		private void SetEnableMenuButton(UIButton button, bool enabled)
		{
			// Enabled state is shown by tint: white when enabled, otherwise the button's own
			// disabled colour.
			var color			= enabled ? Color.white : button.DisabledColor;
			button.DefaultColor	= color;
            button.Enabled      = true;
		}

		private void DisposeButtonEvents()
		{
			OnPowerupButtonCallback							= null;
			OnEvolutionButtonCallback						= null;
			OnSaleButtonCallback							= null;
			OnNotificationButtonCallback					= null;
		}

		private void ShowAnimation()
		{
			// The menu starts 60 units below its resting y, then fades in over 0.1 s and rises
			// back over 0.3 s with easeOutExpo.
			mAsset_mc.y										= mDefaultPositionY + 60;

			FadeIn(mAsset_mc, time: 0.1f, delay: 0.0f, highPriority:false, ease:"linear");
			MoveTo(mAsset_mc, 0.0f, mDefaultPositionY, time: 0.3f, delay: 0.0f, clearVars: false, easing: "easeOutExpo");
		}
	}
}
