/*
 * Screen for picking the first partner from a list of tribe results. The constructor adds the
 * character it is given, builds the text fields and one UIButton per result from clips named
 * tribe_1_btn, tribe_2_btn and so on, and then shows the preselected result. A tap on a tribe
 * calls Select, which updates the name, the description and the character. OK reports mSelected
 * once the owner has enabled it through EnabledOkButton, and retake reports null. The character
 * handed in becomes this view's to destroy.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The choice of the first partner: the character shown, one button a tribe (its clip named by
	/// the tribe's card id; a long touch asks for the card's detail), the name and description of
	/// the tribe chosen, the OK button reporting it, and (after a test taken to its end) the
	/// button taking the test again, which reports null.
	/// </summary>
	public class TribeTestSelectTribeView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Controls only whether the retake button is visible; the button is created and wired
		/// either way.
		/// </summary>
		private bool mRetakable;
		/// <summary>
		/// Taken over from the caller, and Destroy destroys it. It may be null, in which case
		/// Select changes only the texts.
		/// </summary>
		private CharacterView mCharacter_mc;
		private List<TribeTestResult> mResults;
		private TribeTestResult mSelected;
		private Action<TribeTestResult> mCompleteCallback;
		private Action<UIButton> mCardDetailCallback;

		private List<UIButton> mTribeButtons = new List<UIButton>();
		private UIShiftDownButton mOkButton;
		private UIShiftDownButton mRetakeButton;
		private UnityTTFBitmapTextField mName_txt;
		private UnityTTFBitmapTextField mDescription_txt;

		public TribeTestSelectTribeView(bool retakable, CharacterView character_mc, List<TribeTestResult> results, TribeTestResult selected,
			Action<TribeTestResult> completeCallback, Action<UIButton> cardDetailCallback)
		{
			mRetakable = retakable;
			mCharacter_mc = character_mc;
			// A null list is treated as empty, so no tribe buttons are built.
			mResults = results ?? new List<TribeTestResult>();
			mSelected = selected;
			mCompleteCallback = completeCallback;
			mCardDetailCallback = cardDetailCallback;
			AddChildren();
			Layout();
			Select(mSelected);
		}

		public bool EnabledOkButton
		{
			// The OK button starts disabled and nothing in this view enables it, so it stays
			// disabled until the owner sets this to true.
			get { return mOkButton.Enabled; }
			set { mOkButton.Enabled = value; }
		}

		public override void Destroy()
		{
			foreach (var button in mTribeButtons)
			{
				button.Destroy();
			}
			mTribeButtons.Clear();
			mOkButton.Destroy();
			mRetakeButton.Destroy();
			if (mCharacter_mc != null)
			{
				mCharacter_mc.Destroy();
				mCharacter_mc = null;
			}
			mCompleteCallback = null;
			mCardDetailCallback = null;
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}

		private void AddChildren()
		{
			if (mCharacter_mc != null)
			{
				addChild(mCharacter_mc);
			}
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "TribeTestSelectTribeView"));

			var nameFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 48, TextFieldAlign.CENTER, false, 1.2f);
			mName_txt = ReversidText.CreateField(nameFormat);
			mName_txt.width = 900;
			mName_txt.height = 70;
			mName_txt.x = -mName_txt.width / 2f;
			AsMovieClip(mAsset_mc, "name_mc").addChild(mName_txt);

			var descFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 32, TextFieldAlign.LEFT, true, 1.4f);
			mDescription_txt = ReversidText.CreateField(descFormat);
			mDescription_txt.width = 900;
			mDescription_txt.height = 240;
			mDescription_txt.x = -mDescription_txt.width / 2f;
			AsMovieClip(mAsset_mc, "description_mc").addChild(mDescription_txt);

			var tribes_mc = AsMovieClip(mAsset_mc, "tribes_mc");
			for (int i = 0; i < mResults.Count; i++)
			{
				var result = mResults[i];
				// The result at index i is bound to the clip numbered i + 1, so the clip must hold
				// at least as many tribe buttons as there are results.
				var tribe_mc = AsMovieClip(tribes_mc, "tribe_" + (i + 1) + "_btn");
				// Naming the clip after the card id lets the long-touch callback tell from the
				// button it receives which card was held.
				tribe_mc.name = result.CardId;
				var button = new UIButton(tribe_mc, sender =>
				{
					// A long touch only asks for the card's detail and leaves the selection
					// unchanged.
					if (sender.IsLongTouch)
					{
						if (mCardDetailCallback != null)
						{
							mCardDetailCallback(sender);
						}
						return;
					}
					// result is declared inside the loop, so each button's handler keeps its own
					// result.
					Select(result);
				});
				button.EnabledLongTouch = true;
				mTribeButtons.Add(button);
			}

			mOkButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "ok_btn"), sender =>
			{
				// OK does nothing while no tribe is selected.
				if (mSelected != null && mCompleteCallback != null)
				{
					mCompleteCallback(mSelected);
				}
			});
			mOkButton.EnabledFrame = true;
			mOkButton.Enabled = false;

			var retake_mc = AsMovieClip(mAsset_mc, "retake_btn");
			retake_mc.visible = mRetakable;
			mRetakeButton = new UIShiftDownButton(retake_mc, sender =>
			{
				if (mCompleteCallback != null)
				{
					// Null tells the callback that the test is to be taken again rather than a
					// tribe chosen.
					mCompleteCallback(null);
				}
			});
		}

		private void Select(TribeTestResult result)
		{
			mSelected = result;
			// Null clears both texts; a missing Name or Description shows as empty.
			mName_txt.text = result == null ? string.Empty : (result.Name ?? string.Empty);
			mDescription_txt.text = result == null ? string.Empty : (result.Description ?? string.Empty);
			if (result != null && mCharacter_mc != null)
			{
				UnityUtils.StartCoroutine(mCharacter_mc.Show(result.AssetId));
			}
		}
	}
}
