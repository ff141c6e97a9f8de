/*
 * Lays out one reward row: construction builds the plate asset with a thumbnail, a name field and
 * a description field at fixed positions. Update passes the model to the thumbnail, rebuilds the
 * reward-type icon and fills in the name and description. Destroy releases the thumbnail and icon
 * before the base teardown.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

#pragma warning disable 0162
namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// 報酬情報を一行表示する Cell。
	/// </summary>
	public class RewardPlateView : AppDisplayObjectContainer
	{
		/// <summary>
		/// 表示対象の報酬モデル
		/// </summary>
		private ImmutableRewardModel mReward;
		
		/// <summary>
		/// 報酬アイテムのサムネイル。
		/// </summary>
		private RewardThumbnail mThumb_mc;

		/// <summary>
		/// 報酬タイプを示すアイコン。
		/// </summary>
		private pumpkin.display.MovieClip mIcon_mc;

		/// <summary>
		/// 報酬詳細名。
		/// </summary>
		private UnityTTFBitmapTextField mName_txt;
		
		/// <summary>
		/// 報酬説明テキスト。
		/// </summary>
		private UnityTTFBitmapTextField mDesc_txt;

		// Life cycle

		public RewardPlateView ()
		{
			// Children are built once here, so Update only refreshes their content.
			AddChildren ();
		}

		/// <summary>
		/// リソースを開放する。
		/// </summary>
		public override void Destroy ()
		{
			// Destroy sets mThumb_mc to null, so Update must not be called after Destroy.
			RemoveThumbnail ();
			RemoveIcon ();
			base.Destroy ();
		}

		/// <summary>
		/// 報酬情報を更新する。
		/// </summary>
		/// <param name="reward">報酬モデル。</param>
		public void Update (ImmutableRewardModel reward)
		{
			// The model is stored because UpdateIcon and UpdateName read it from the field. reward
			// must not be null, since its Text is read directly.
			mReward = reward;
			mThumb_mc.Update (mReward);
			UpdateIcon ();
			UpdateName ();
			mDesc_txt.text = reward.Text; 

		}

		// Layout

		private void AddChildren ()
		{
			AddAsset (LinkageSWF.CreateMovieClip (LinkageSWF.MAIN_ASSETS, "RewardPlate"));
			AddThumnail ();
			AddName ();
			AddDesc ();
		}

		private void AddThumnail ()
		{
			mThumb_mc = new RewardThumbnail (false, true, true, null);
			mAsset_mc.addChild (mThumb_mc);
			mThumb_mc.x = 60;
			mThumb_mc.y = 35;
		}

		private void RemoveThumbnail ()
		{
			if (mThumb_mc != null) {
				mThumb_mc.Destroy ();
				mThumb_mc = null;
			}
		}

		private void UpdateIcon ()
		{
			// The old icon is removed first, so repeated Updates keep only one icon on the plate.
			RemoveIcon ();
			mIcon_mc = IconFactory.Reward (mReward);
			mAsset_mc.addChild (mIcon_mc);
			mIcon_mc.x = 270;
			mIcon_mc.y = 37;
			// The icon is forced to 55 by 55 whatever its source size.
			mIcon_mc.width = mIcon_mc.height = 55;
		}

		private void RemoveIcon ()
		{
			if (mIcon_mc != null) {
				// The icon is only detached from the plate, not destroyed.
				mAsset_mc.removeChild (mIcon_mc);
				mIcon_mc = null;
			}
		}

		private void AddName ()
		{
			var format = ReversidText.CreateFormat (
				ReversidText.FONT_MINCYO, 
				ColorUtils.HexToColor (0xEEE1BA),
				33, 
				TextFieldAlign.LEFT, 
				false, 
				1.2f);

			mName_txt = ReversidText.CreateField (format); 
			mAsset_mc.addChild (mName_txt);
			mName_txt.width = 1000f;
			mName_txt.x = 333;
			mName_txt.y = 49;
		}

		private void AddDesc ()
		{
			var format = ReversidText.CreateFormat ( 
				ReversidText.FONT_GOTHIC, 
				ColorUtils.HexToColor (0xB2AA92),
				32,
				TextFieldAlign.LEFT, 
				true, 
				1.2f);

			mDesc_txt = ReversidText.CreateField (format);
			mAsset_mc.addChild (mDesc_txt);
			mDesc_txt.x = 282;
			mDesc_txt.y = 138;
			// The description is 610 wide starting at x 282, so its right edge is at 892.
			mDesc_txt.width = 610;
		}

		/// <summary>
		/// 報酬名称を更新する。
		/// </summary>
		private void UpdateName ()
		{
			// The name field shows DetailName, not the description text.
			mName_txt.text = mReward.DetailName;
		}

	}

}
