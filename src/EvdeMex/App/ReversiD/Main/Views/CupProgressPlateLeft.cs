/*
 * Draws the left panel of the progress plate. It sets a base clip to a frame chosen by cup title
 * and adds four bitmap-font numbers: ranking, points, win count and consecutive-win count. Each
 * number is sized, capped to a maximum width, right-aligned at a fixed distance from the asset's
 * right edge and centred in its own row band. If the title id is UNKNOWN, every number shows "-"
 * and the base shows the AMATEUR frame. In the BATTLE term the ranking also carries a
 * "provisional" label. Top100Button hands the owning plate the clip it wraps as a button.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using System;
	using pumpkin.display;
	using UnityEngine;
	using Zenject;
	using EvdeMex.App.ReversiD;
	using EvdeMex.App.ReversiD.UIControls;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Main.Utils;
	using EvdeMex.App.ReversiD.Views;

	public class CupProgressPlateLeft : AppDisplayObjectContainer
	{
		/// <summary>
		/// Placeholder shown in place of each number when the cup title is UNKNOWN.
		/// </summary>
		private const string NOT_FOUND_RECORD_VALUE = "-";

		private BattleScheduleTerm mTerm;
		private CupTitleId mCupTitleId;
		private long mRanking;
		private long mPoint;
		private long mWinCount;
		private long mContinuosWinCount;
		private MovieClip mBase_mc;
		private BitmapFontDisplay mRanking_mc;
		private BitmapFontDisplay mPoint_mc;
		private BitmapFontDisplay mWinCount_mc;
		private BitmapFontDisplay mContinuosWinCount_mc;

		public CupProgressPlateLeft(MovieClip asset, BattleScheduleTerm term, CupTitleId titleId, long ranking, long point, long winCount, long continuosWinConut)
			: base(asset)
		{
			mTerm = term;
			mCupTitleId = titleId;
			mRanking = ranking;
			mPoint = point;
			mWinCount = winCount;
			mContinuosWinCount = continuosWinConut;

			this.AddChildren();

			this.Layout();
		}

		public override void Destroy()
		{
			this.RemoveBitmapFontDisplay(mRanking_mc);
			this.RemoveBitmapFontDisplay(mPoint_mc);
			this.RemoveBitmapFontDisplay(mWinCount_mc);
			this.RemoveBitmapFontDisplay(mContinuosWinCount_mc);

			base.Destroy();
		}

		//--------------------------------------------------
		//
		// public functions
		//
		//--------------------------------------------------

		public MovieClip Top100Button
		{
			get
			{
				return AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "top100_btn");
			}
		}

		//--------------------------------------------------
		//
		// Override functions
		//
		//--------------------------------------------------

		protected override void Layout()
		{
			base.Layout();
		}

		//--------------------------------------------------
		//
		// private functions
		//
		//--------------------------------------------------

		private bool ExistCupTitleId()
		{
			return (mCupTitleId != CupTitleId.UNKNOWN);
		}

		private void AddChildren()
		{
			this.mBase_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "base_mc");
			this.mBase_mc.stop();

			// The frame number is the title enum value cast to int, so the enum's numbering must
			// match the frame order in base_mc.
			var frame = (int)((ExistCupTitleId()) ? mCupTitleId : CupTitleId.AMATEUR);
			this.mBase_mc.gotoAndStop(frame);

			this.AddRanking();
			this.AddPoint();
			this.AddWinCount();
			this.AddContinuosWinCount();
		}

		private void AddRanking()
		{
			var exist = ExistCupTitleId();
			var text = (exist) ? mRanking.ToString() : NOT_FOUND_RECORD_VALUE;

			mRanking_mc = BitmapFontDisplayFactory.CreateRanking(mCupTitleId, text);
			mAsset_mc.addChild(mRanking_mc);
			mRanking_mc.Size = 105;

			// Long rankings are capped at 550 wide with uniform scaling; a 700-wide ranking
			// shrinks to 550 and its height shrinks by the same factor.
			if (mRanking_mc.width > 550)
			{
				mRanking_mc.width = 550;
				mRanking_mc.scaleY = mRanking_mc.scaleX;
			}

			// Right edge sits 130 units in from the asset's right edge, vertically centred in a
			// 120-high row starting at y 80; a 100-high number lands at y 90.
			mRanking_mc.x = mAsset_mc.width - mRanking_mc.width - 130;
			mRanking_mc.y = 80 + (120 - mRanking_mc.height) * 0.5f;

			// ----------------------------------------
			// 「暫定」 表示
			// ----------------------------------------

			if (mTerm == BattleScheduleTerm.BATTLE)
			{
				var style = BitmapFontDisplayFactory.GetRankingStyle(mCupTitleId);

				// The label is a child of the ranking display, so it moves with it, and its x uses
				// the ranking's width so its right edge ends 8 units past the ranking's right
				// edge, 45 units above it.
				var provisional_mc = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.LEFT);
				provisional_mc.Size = 105;
				provisional_mc.String = "provisional";
				mRanking_mc.addChild(provisional_mc);

				provisional_mc.x = mRanking_mc.width - provisional_mc.width + 8;
				provisional_mc.y = -45;
			}
		}

		private void AddPoint()
		{
			var exist = ExistCupTitleId();
			var text = (exist) ? mPoint.ToString() : NOT_FOUND_RECORD_VALUE;

			mPoint_mc = BitmapFontDisplayFactory.CreatePoint(mCupTitleId, text);
			mAsset_mc.addChild(mPoint_mc);
			mPoint_mc.Size = 75;

			// Same fit-and-place rule as the ranking: a 500-wide cap, right edge 218 in from the
			// asset's right edge, centred in a 95-high row at y 280.
			if (mPoint_mc.width > 500)
			{
				mPoint_mc.width = 500;
				mPoint_mc.scaleY = mPoint_mc.scaleX;
			}

			mPoint_mc.x = mAsset_mc.width - mPoint_mc.width - 218;
			mPoint_mc.y = 280 + (95 - mPoint_mc.height) * 0.5f;
		}

		private void AddWinCount()
		{
			var exist = ExistCupTitleId();

			var text = (exist) ? mWinCount.ToString() : NOT_FOUND_RECORD_VALUE;

			// Win count uses a 200-wide cap, right edge 260 in from the asset's right edge, and a
			// 60-high row at y 385.
			mWinCount_mc = BitmapFontDisplayFactory.CreateWinCount(mCupTitleId, text);
			mAsset_mc.addChild(mWinCount_mc);
			mWinCount_mc.Size = 48;

			if (mWinCount_mc.width > 200)
			{
				mWinCount_mc.width = 200;
				mWinCount_mc.scaleY = mWinCount_mc.scaleX;
			}

			mWinCount_mc.x = mAsset_mc.width - mWinCount_mc.width - 260;
			mWinCount_mc.y = 385 + (60 - mWinCount_mc.height) * 0.5f;
		}

		private void AddContinuosWinCount()
		{
			var exist = ExistCupTitleId();
			var text = (exist) ? mContinuosWinCount.ToString() : NOT_FOUND_RECORD_VALUE;

			// Uses the same win-count font style as the win count, one row lower (y 455) and 296
			// in from the asset's right edge.
			mContinuosWinCount_mc = BitmapFontDisplayFactory.CreateWinCount(mCupTitleId, text);
			mAsset_mc.addChild(mContinuosWinCount_mc);
			mContinuosWinCount_mc.Size = 48;

			if (mContinuosWinCount_mc.width > 200)
			{
				mContinuosWinCount_mc.width = 200;
				mContinuosWinCount_mc.scaleY = mContinuosWinCount_mc.scaleX;
			}

			mContinuosWinCount_mc.x = mAsset_mc.width - mContinuosWinCount_mc.width - 296;
			mContinuosWinCount_mc.y = 455 + (60 - mContinuosWinCount_mc.height) * 0.5f;
		}

		private void RemoveBitmapFontDisplay(BitmapFontDisplay target_mc)
		{
			// Skips displays that were never created.
			if (target_mc != null)
			{
				target_mc.Destroy();
			}
		}
	}
}
