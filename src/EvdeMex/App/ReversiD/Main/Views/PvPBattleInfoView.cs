using System;
using pumpkin.display;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
	/// <summary>
	/// The battle about to start against a matched player: the opponent's plate (and class match
	/// win streak), one's own deck (its leader and name), the countdown to the start, the button
	/// to change the deck and the complete button. The complete callback gets true when the countdown ran out.
	/// </summary>
	public class PvPBattleInfoView : AppDisplayObjectContainer
	{
		private const string FRAME_READY = "ready";
		private const string FRAME_DECK = "deck";

		private PvPReadyType mReadyType;
		private PvPBattleOpponentModel mOpponent;
		private string mBoardId;
		private Action<bool> mCompleteCallback;
		private Action mLeaderCardCallback;
		private Action<int> mCountDownCallback;
		private Action mChangeDeckCallback;

		private MovieClip mPlate_mc;
		private OpponentPreviewCell mOpponent_mc;
		private ContinuosWonLabel mContinuosWon_mc;
		private CardThumbnail mLeader_mc;
		private UnityTTFBitmapTextField mDeckName_txt;
		private CountDownView mCountDown_mc;
		private MovieClip mComplete_btn;
		private UIShiftDownButton mCompleteButton;
		private UIShiftDownButton mChangeDeckButton;

		public PvPBattleInfoView(PvPReadyType readyType, PvPBattleOpponentModel opponent, string boardId,
			Action<bool> completeCallback, Action leaderCardCallback, Action<int> countDownCallback, Action changeDeckCallback)
		{
			mReadyType = readyType;
			mOpponent = opponent;
			mBoardId = boardId;
			mCompleteCallback = completeCallback;
			mLeaderCardCallback = leaderCardCallback;
			mCountDownCallback = countDownCallback;
			mChangeDeckCallback = changeDeckCallback;

			AddChildren();
			Layout();
		}

		/// <summary>
		/// Hides the plates (while the deck swiper is over them).
		/// </summary>
		public bool PlateHidden
		{
			get { return !mPlate_mc.visible; }
			set { mPlate_mc.visible = !value; }
		}

		public override void Destroy()
		{
			mCountDown_mc.Destroy();
			mCompleteButton.Destroy();
			mChangeDeckButton.Destroy();
			mOpponent_mc.Destroy();
			if (mContinuosWon_mc != null) {
				mContinuosWon_mc.Destroy();
				mContinuosWon_mc = null;
			}
			if (mLeader_mc != null) {
				mLeader_mc.Destroy();
				mLeader_mc = null;
			}
			mCompleteCallback = null;
			mLeaderCardCallback = null;
			mCountDownCallback = null;
			mChangeDeckCallback = null;
			base.Destroy();
		}

		/// <summary>
		/// Shows the deck one will fight with.
		/// </summary>
		public void ChangeDeck(CardDeckModel deck)
		{
			if (deck == null) {
				return;
			}
			mDeckName_txt.text = deck.DeckName ?? string.Empty;
			var leader = deck.GetLeaderCard();
			if (leader != null) {
				mLeader_mc.Update(leader);
				mLeader_mc.IsLeaderCard = true;
			}
		}

		public void StartCountDown(int seconds)
		{
			mCountDown_mc.StartCountDown(seconds);
		}

		/// <summary>
		/// The complete button decides the deck chosen in the swiper.
		/// </summary>
		public void ShowDeckCompleteButton()
		{
			mComplete_btn.gotoAndStop(FRAME_DECK);
			mChangeDeckButton.Asset.visible = false;
		}

		/// <summary>
		/// The complete button says one is ready to fight.
		/// </summary>
		public void ShowReadyCompleteButton()
		{
			mComplete_btn.gotoAndStop(FRAME_READY);
			mChangeDeckButton.Asset.visible = true;
		}

		/// <summary>
		/// Locks the view once one is ready: nothing can be tapped any more.
		/// </summary>
		public override void Lock(bool isLock = true)
		{
			base.Lock(isLock);
			mCompleteButton.Enabled = !isLock;
			mChangeDeckButton.Enabled = !isLock;
		}

		protected override void Layout()
		{
			base.Layout();
			LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
		}

		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.PVP_READY, "PvPBattleInfoView"));

			mPlate_mc = AsMovieClip(mAsset_mc, "plate_mc");

			// 対戦相手
			mOpponent_mc = new OpponentPreviewCell(sender => {
				if (mLeaderCardCallback != null) {
					mLeaderCardCallback();
				}
			});
			mOpponent_mc.Update(mOpponent);
			AsMovieClip(mPlate_mc, "opponent_mc").addChild(mOpponent_mc);
			// The opponent's class match win streak, at the cell's top right.
			if (mOpponent.ClassMatchContinuosWonCount > 0) {
				mContinuosWon_mc = new ContinuosWonLabel(mOpponent.ClassMatchContinuosWonCount);
				mContinuosWon_mc.x = OpponentPreviewCell.CELL_RECT.width - mContinuosWon_mc.width;
				AsMovieClip(mPlate_mc, "opponent_mc").addChild(mContinuosWon_mc);
			}

			// 自分のデッキ
			var myDeck_mc = AsMovieClip(mPlate_mc, "myDeck_mc");
			mLeader_mc = CardThumbnail.Create(null, false);
			myDeck_mc.addChild(mLeader_mc);
			var format = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_BROWN_ULTRA_LIGHT, 40, TextFieldAlign.LEFT, false, 1.2f);
			mDeckName_txt = ReversidText.CreateField(format);
			mDeckName_txt.width = 600;
			mDeckName_txt.height = 56;
			mDeckName_txt.x = CardThumbnail.WIDTH + 20;
			myDeck_mc.addChild(mDeckName_txt);

			// カウントダウン
			var countDown_mc = AsMovieClip(mAsset_mc, "countDown_mc");
			mCountDown_mc = new CountDownView(CountDownType.NORMAL, () => {
				if (mCompleteCallback != null) {
					mCompleteCallback(true);
				}
			}, count => {
				if (mCountDownCallback != null) {
					mCountDownCallback(count);
				}
			});
			countDown_mc.addChild(mCountDown_mc);

			mComplete_btn = AsMovieClip(mAsset_mc, "complete_btn");
			mComplete_btn.gotoAndStop(FRAME_READY);
			mCompleteButton = new UIShiftDownButton(mComplete_btn, sender => {
				if (mCompleteCallback != null) {
					mCompleteCallback(false);
				}
			});

			mChangeDeckButton = new UIShiftDownButton(AsMovieClip(mAsset_mc, "changeDeck_btn"), sender => {
				if (mChangeDeckCallback != null) {
					mChangeDeckCallback();
				}
			});
		}
	}
}
