/*
 * Shows the recommended tribe: a CharacterView loading the result's asset, then the clip holding
 * the title and description text and the OK button. The view owns the character until OK is
 * tapped. The tap moves the character out of mCharacter_mc and passes it to the complete callback,
 * so a later Destroy leaves it alone.
 */
using System;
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
	/// The tribe the test recommends: its character, its title and description, and the OK
	/// button. The complete callback is handed the character, which it keeps showing: this view
	/// lets go of it then and does not destroy it.
	/// </summary>
	public class TribeTestRecommendView : AppDisplayObjectContainer
	{
		private TribeTestResult mResult;
		private Action<CharacterView> mCompleteCallback;
		private CharacterView mCharacter_mc;
		private UIShiftDownButton mOkButton;

		public TribeTestRecommendView(TribeTestResult result, Action<CharacterView> completeCallback)
		{
			mResult = result;
			mCompleteCallback = completeCallback;
			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			mOkButton.Destroy();
			if (mCharacter_mc != null)
			{
				mCharacter_mc.Destroy();
				mCharacter_mc = null;
			}
			mCompleteCallback = null;
			base.Destroy();
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}

		private void AddChildren()
		{
			mCharacter_mc = new CharacterView();
			// The character is added before the asset clip, ahead of it in the child list.
			addChild(mCharacter_mc);
			// With no result the character is created and sized, but nothing is loaded into it.
			if (mResult != null)
			{
				UnityUtils.StartCoroutine(mCharacter_mc.Show(mResult.AssetId));
			}
			mCharacter_mc.ResizeToScreenSize();

			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.TRIBE_TEST, "TribeTestRecommendView"));

			var titleFormat = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 48, TextFieldAlign.CENTER, false, 1.2f);
			var title_txt = ReversidText.CreateField(titleFormat);
			title_txt.width = 900;
			title_txt.height = 70;
			// Moving the field left by half its width (-450 for 900) centres it on the origin of
			// title_mc.
			title_txt.x = -title_txt.width / 2f;
			// Falls back from Title to Name to an empty string, so a result with only a Name still
			// shows a heading.
			title_txt.text = mResult == null ? string.Empty : (mResult.Title ?? mResult.Name ?? string.Empty);
			AsMovieClip(mAsset_mc, "title_mc").addChild(title_txt);

			var descFormat = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 32, TextFieldAlign.LEFT, true, 1.4f);
			var desc_txt = ReversidText.CreateField(descFormat);
			desc_txt.width = 900;
			desc_txt.height = 300;
			desc_txt.x = -desc_txt.width / 2f;
			desc_txt.text = mResult == null ? string.Empty : (mResult.Description ?? string.Empty);
			AsMovieClip(mAsset_mc, "description_mc").addChild(desc_txt);

			mOkButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "ok_btn"), sender =>
			{
				// The field is cleared before the callback runs so that ownership passes to the
				// receiver; Destroy only destroys a character this view still holds.
				var character_mc = mCharacter_mc;
				mCharacter_mc = null;
				if (mCompleteCallback != null)
				{
					mCompleteCallback(character_mc);
				}
			});
		}
	}
}
