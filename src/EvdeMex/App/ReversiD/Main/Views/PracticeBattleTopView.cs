/*
 * Top panel of the battle screen offering four ways to start a battle: three buttons in the
 * withFriend group and one in the other group. When pressed, each button passes its own
 * PvPReadyType to the callback given to the constructor. After building the buttons, the
 * constructor registers for menu highlight checks. CheckMenuHighlights then sets each button's
 * highlight from a MenuHighlightScheduler flag. A campaign balloon is added only when messages
 * exist, and the asset is pushed down to make room for it.
 */
namespace EvdeMex.App.ReversiD.Main.Views {
	using System;
	using System.Collections.Generic;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Views;
	using EvdeMex.App.ReversiD.Main.Events;
	using EvdeMex.App.ReversiD.Main.Helpers;
	using EvdeMex.App.ReversiD.UIControls;
	using EvdeMex.App.ReversiD.Views;
	using pumpkin.display;

	/// <summary>
	/// バトル画面上部のUI
	///
	/// ファイルごと別matchmakingに組み込まれたので、
	/// 3回対戦までのチュートリアルのCODE扱いで残す事にする
	/// </summary>
	public class PracticeBattleTopView : AbstractVsTopView {
		#region フィールド
		/// <summary>選択完了時に呼ばれるコールバック</summary>
		private Action<PvPReadyType> mSelectedCallback;

		/// <summary>「近くでバトル」ボタン</summary>
		private UIShiftDownButton mNearButton = null;
		/// <summary>「バトルID」ボタン</summary>
		private UIShiftDownButton mPlayerIdButton = null;
		/// <summary>「フレンドとバトル」ボタン</summary>
		private UIShiftDownButton mFriendButton = null;
		/// <summary>「ランダムでバトル」ボタン</summary>
		private UIShiftDownButton mRandomButton = null;

		/// <summary>相手を選ぶ。mc</summary>
		private MovieClip mWithFriend_mc = null;
		/// <summary>相手は選ばない。mc</summary>
		private MovieClip mOther_mc = null;

		/// <summary>PvPカンペーン</summary>
		private RotationMessageListView mPvPCampaignBalloon_mc = null;
		/// <summary>バナーフッター</summary>
		private BannerFooterView mBannerFooter_mc = null;
		#endregion

		#region コンストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name='pvpCampaignMessageList'>PvPキャンペーンメッセージ</param>
		/// <param name='selectedCallback'>選択完了時に呼ばれるコールバック</param>
		public PracticeBattleTopView(List<string> pvpCampaignMessageList, Action<PvPReadyType> selectedCallback) {
			// The button handlers read this field at press time, not when they are built.
			mSelectedCallback = selectedCallback;

			AddChildren(pvpCampaignMessageList);
			// ボタンのハイライトをみるイベント登録
			RegisterMenuHighlightEvent();
		}
		#endregion

		#region パブリックメソッド
		/// <summary>
		/// 破棄時に呼び出す
		/// </summary>
		public override void Destroy() {
			// All four buttons are created together in AddChildren, so checking one decides for
			// all; the nulls make a second Destroy skip them.
			if (mNearButton != null) {
				mNearButton.Destroy();
				mPlayerIdButton.Destroy();
				mFriendButton.Destroy();
				mRandomButton.Destroy();

				mNearButton = null;
				mPlayerIdButton = null;
				mFriendButton = null;
				mRandomButton = null;
			}

			// PvPキャンペーン吹き出し
			if (mPvPCampaignBalloon_mc != null) {
				mPvPCampaignBalloon_mc.Destroy();
				mPvPCampaignBalloon_mc = null;
			}
			// バナーフッター
			if (mBannerFooter_mc != null) {
				mBannerFooter_mc.Destroy();
				mBannerFooter_mc = null;
			}

			base.Destroy();
		}
		#endregion

		#region プロテクテッドメソッド
		/// <summary>
		/// MenuHighlightでボタンのハイライトをみるActionを登録しているobserverからコールバックされるメソッド。
		/// </summary>
		protected override void CheckMenuHighlights() {
			// Runs only after registration in the constructor, which follows AddChildren, so all
			// four buttons already exist here.
			UpdateHighlightButtonAt(mNearButton, MenuHighlightScheduler.PvPNearEnabled);
			UpdateHighlightButtonAt(mFriendButton, MenuHighlightScheduler.PvPFriendEnabled);
			UpdateHighlightButtonAt(mPlayerIdButton, MenuHighlightScheduler.PvPIdEnabled);
			UpdateHighlightButtonAt(mRandomButton, MenuHighlightScheduler.PvPQuickEnabled);
		}
		#endregion

		#region プライベートメソッド
		/// <summary>
		/// 子供を追加
		/// </summary>
		private void AddChildren(List<string> pvpCampaignMessageList) {
			MovieClip mc1 = LinkageSWF.CreateMovieClip(LinkageSWF.VS_TOP, "PracticeBattleView");
			AddAsset(mc1);

			// Wifiあり
			this.mWithFriend_mc = mc1.AsMovieClip("withFriend_mc");
			mNearButton = CreateButton(mWithFriend_mc, "near_btn", PvPReadyType.FN);
			mPlayerIdButton = CreateButton(mWithFriend_mc, "playerId_btn", PvPReadyType.FD);
			mFriendButton = CreateButton(mWithFriend_mc, "friend_btn", PvPReadyType.FL);

			// その他
			this.mOther_mc = mc1.AsMovieClip("other_mc");
			mRandomButton = CreateButton(mOther_mc, "random_btn", PvPReadyType.QU);

			// ボタンの背景
			StitchedFrameView mc = new StitchedFrameView(704f, ColorUtils.HexToColor(0xAA1818), StitchedFrameView.WidthType.FULL, false);
			// Inserting at index 0 places each frame beneath the buttons already in its group.
			mWithFriend_mc.addChildAt(mc, 0);
			mc = new StitchedFrameView(354f, ColorUtils.HexToColor(0x0A4B88), StitchedFrameView.WidthType.FULL, false);
			mOther_mc.addChildAt(mc, 0);

			// クイック対戦
			if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.QUICK_BATTLE)) {
				AddLiliaIconToButton(mRandomButton.Asset, 26.0f);
			}

			// PvPキャンペーンメッセージ
			AddPvPCampaign(pvpCampaignMessageList);
		}

		/// <summary>
		/// ボタンを作成し返す
		/// </summary>
		private UIShiftDownButton CreateButton(MovieClip target_mc, string btnName, PvPReadyType readyType) {
			// The lambda captures this call's readyType, so each button reports its own type
			// rather than the last one created.
			UIShiftDownButton button = new UIShiftDownButton(
				target_mc.AsMovieClip(btnName),
				(UIButton sender) => {
					mSelectedCallback(readyType);
				}
			);

			return button;
		}

		private void AddPvPCampaign(List<string> pvpCampaignMessageList) {
			// With no messages, no balloon is created, mPvPCampaignBalloon_mc stays null and the
			// asset keeps its original y.
			if (pvpCampaignMessageList == null || pvpCampaignMessageList.Count == 0) {
				return;
			}

			mPvPCampaignBalloon_mc = RotationMessageListView.CreateCampaignBalloon();
			this.addChild(mPvPCampaignBalloon_mc);
			// 参照を渡しているのでこの後にAddしても問題ない
			mPvPCampaignBalloon_mc.Update(pvpCampaignMessageList);
			mPvPCampaignBalloon_mc.StartAutoRotation();
			// Shifting the asset down by 84 leaves room for the balloon, which is added to this
			// container directly rather than to the asset.
			mAsset_mc.y = 84f;
		}
		#endregion
	}
}
