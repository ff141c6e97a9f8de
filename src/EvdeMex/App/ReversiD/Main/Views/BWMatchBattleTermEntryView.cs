/*
 * Builds the black/white team entry screen: one asset with two entry buttons, each showing a piece
 * clip from the custom swf, and two stitched frames drawn over guide clips. Both buttons report
 * their team through the single callback from SetEntryCallback, and a press before it is set does
 * nothing. SetWhiteTeamInfo and SetBlackTeamDetail can be called again and again; each call
 * replaces that side's reward label and team detail. Destroy clears the callback before it tears
 * down the buttons, labels and details.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;
using LinkageSWF = EvdeMex.App.ReversiD.Assets.LinkageSWF;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Views
{
	public class BWMatchBattleTermEntryView : AppDisplayObjectContainer
	{
		/// <summary>
		/// Swf names that supply the Piece_W and Piece_B clips placed inside the entry buttons.
		/// </summary>
		private string[] mCustomSwfName;
		private UIShiftDownButton mBlackEntry_btn;
		private UIShiftDownButton mWhiteEntry_btn;
		private Action<BWMatchTeam> mEntryCallback;
		private BWMatchEntryViewTeamDetail mWhiteDetail_mc;
		private BWMatchEntryViewTeamDetail mBlackDetail_mc;
		private BWMatchRewardLabel mWhiteRewardLabel_mc; 
		private BWMatchRewardLabel mBlackRewardLabel_mc;
		private MovieClip mDetails_mc;

		/*
		 * コンストラクタ
		 * 
		 * Parameters:
		 * customSwfName: 読み込むswf
		 */
		public BWMatchBattleTermEntryView(string[] customSwfName)
		{
			mCustomSwfName = customSwfName;
			AddChildren();
		}

		override public void Destroy()
		{
			// Cleared first; the button handlers check for null, so any later press is ignored.
			mEntryCallback = null;
			
			if (mWhiteEntry_btn != null) mWhiteEntry_btn.Destroy();
			if (mBlackEntry_btn != null) mBlackEntry_btn.Destroy();
			RemoveMainRewardLabel(mWhiteRewardLabel_mc);
			RemoveMainRewardLabel(mBlackRewardLabel_mc);
			RemoveWhiteTeamDetail();
			RemoveBlackTeamDetail();

			base.Destroy();
		}

		/*
		 * 参加ボタン押下時のハンドラ登録を行う
		 * Parameters:
		 * entryCallback: 参加ボタン押下時のハンドラ
		 * 
		 */
		public void SetEntryCallback(Action<BWMatchTeam> entryCallback)
		{
			mEntryCallback = entryCallback;
		}

		/*
		 * 白側の編成リスト情報を設定する
		 */
		public void SetWhiteTeamInfo(ImmutableRewardModel mainReward, int maxCost,
									 DeckMaster deckMaster, FriendListModel friendList, int friendCount, Action friendCallback) 
		{
			// The w_detail clip sets the reward label's position and also becomes the asset of the
			// new team detail.
			var whiteDetail = AsMovieClip(mDetails_mc, "w_detail");
			
			RemoveMainRewardLabel(mWhiteRewardLabel_mc);
			mWhiteRewardLabel_mc = AddMainRewardLabel(mDetails_mc, mainReward, BWMatchTeam.W);
			// The label sits at a fixed offset from the detail clip: a detail at (100, 200) puts
			// the label at (120, 263).
			mWhiteRewardLabel_mc.x = whiteDetail.x + 20;
			mWhiteRewardLabel_mc.y = whiteDetail.y + 63;
			
			// The old detail is destroyed and detached before the new one wraps the same w_detail
			// clip, and it is inserted at index 0 behind the other children.
			RemoveWhiteTeamDetail();
			mWhiteDetail_mc = new BWMatchEntryViewTeamDetail(whiteDetail, BWMatchTeam.W, maxCost, deckMaster, friendList, friendCount, friendCallback);
			mDetails_mc.addChildAt(mWhiteDetail_mc, 0);
		}

		/*
		 * 黒側の編成リスト情報を設定する
		 */
		public void SetBlackTeamDetail(ImmutableRewardModel mainReward, int maxCost,
		                               DeckMaster deckMaster, FriendListModel friendList, int friendCount, Action friendCallback)
		{
			var blackDetail = AsMovieClip(mDetails_mc, "b_detail");
			
			RemoveMainRewardLabel(mBlackRewardLabel_mc);
			mBlackRewardLabel_mc = AddMainRewardLabel(mDetails_mc, mainReward, BWMatchTeam.B);
			mBlackRewardLabel_mc.x = blackDetail.x + 20;
			mBlackRewardLabel_mc.y = blackDetail.y + 63;
			
			RemoveBlackTeamDetail();
			mBlackDetail_mc = new BWMatchEntryViewTeamDetail(blackDetail, BWMatchTeam.B, maxCost, deckMaster, friendList, friendCount, friendCallback);
			mDetails_mc.addChildAt(mBlackDetail_mc, 0);
		}

		/*
		 * 子アセット配置
		 */
		private void AddChildren()
		{
			// The asset must be added before any AsMovieClip lookup, because every child clip is
			// found under mAsset_mc.
			AddAsset( LinkageSWF.CreateMovieClip(LinkageSWF.BWMATCH, "BattleTermEntryView") );
			
			// エントリーボード
			mDetails_mc = AsMovieClip(mAsset_mc, "details");

			// 白側
			MovieClip w_entry_btn = AsMovieClip(mAsset_mc, "w_entry_btn");
			// Both buttons share mEntryCallback and differ only in the team they pass to it.
			mWhiteEntry_btn = new UIShiftDownButton(w_entry_btn, delegate(UIButton sender) {
				if (mEntryCallback != null) mEntryCallback(BWMatchTeam.W);
			});
			MovieClip w_entry_btn_piece_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_W");
			MovieClip w_entry_btn_container_mc = AsMovieClip(w_entry_btn, "container");
			w_entry_btn_container_mc.addChild(w_entry_btn_piece_mc);
			
			// 黒側
			MovieClip b_entry_btn = AsMovieClip(mAsset_mc, "b_entry_btn");
			mBlackEntry_btn = new UIShiftDownButton(b_entry_btn, delegate(UIButton sender) {
				if (mEntryCallback != null) mEntryCallback(BWMatchTeam.B);
			});
			MovieClip b_entry_btn_piece_mc = LinkageSWF.CreateMovieClip(mCustomSwfName, "Piece_B");
			MovieClip b_entry_btn_container_mc = AsMovieClip(b_entry_btn, "container");
			b_entry_btn_container_mc.addChild(b_entry_btn_piece_mc);
			
			// 直線枠
			AddHalfStitchedFrameViewWithGuide("w_guideframe", mAsset_mc, ColorUtils.HexToColor(0xC2C2C2));
			AddHalfStitchedFrameViewWithGuide("b_guideframe", mAsset_mc, ColorUtils.HexToColor(0x222020));
		}

		/// <summary>
		/// Replaces a guide clip with a half-width stitched frame of the guide's height. The frame
		/// goes in at index 0 of the guide's parent, so it draws behind the other children.
		/// </summary>
		private StitchedFrameView AddHalfStitchedFrameViewWithGuide(string guideName, DisplayObject target, Color color)
		{
			var guide_mc = AsMovieClip(target, guideName);
			var frame_mc = new StitchedFrameView(guide_mc.height, color, StitchedFrameView.WidthType.HALF);
			
			guide_mc.parent.addChildAt(frame_mc, 0);
			
			// The guide is treated as centred on its position, so subtracting half its size gives
			// the frame's top-left corner: a guide at (300, 100) sized 200 by 50 yields (200, 75).
			frame_mc.x = guide_mc.x - (guide_mc.width / 2);
			frame_mc.y = guide_mc.y - (guide_mc.height / 2);
			
			// ガイドを非表示に
			guide_mc.visible = false;
			
			return frame_mc;
		}

		/*
		 * 白側の編成リスト情報を削除する
		 */
		private void RemoveWhiteTeamDetail()
		{
			if (mWhiteDetail_mc != null)
			{
				mWhiteDetail_mc.Destroy();
				// Removal goes through the detail's own parent, which is the details clip it was
				// added to.
				mWhiteDetail_mc.parent.removeChild(mWhiteDetail_mc);
				mWhiteDetail_mc = null;
			}
		}

		/*
		 * 黒側の編成リスト情報を削除する
		 */
		private void RemoveBlackTeamDetail()
		{
			if (mBlackDetail_mc != null)
			{
				mBlackDetail_mc.Destroy();
				mBlackDetail_mc.parent.removeChild(mBlackDetail_mc);
				mBlackDetail_mc = null;
			}
		}

		private BWMatchRewardLabel AddMainRewardLabel(DisplayObjectContainer container, ImmutableRewardModel mainReward, BWMatchTeam team)
		{
			var rewardLabel = new BWMatchRewardLabel(mainReward, team);
			container.addChild(rewardLabel);
			return rewardLabel;
		}

		/// <summary>
		/// Destroys the given label; a null label, as before the first Set call, does nothing.
		/// </summary>
		private void RemoveMainRewardLabel(BWMatchRewardLabel rewardLabel)
		{
			if (rewardLabel != null)
			{
				rewardLabel.Destroy();
				rewardLabel = null;
			}
		}
	}
}
