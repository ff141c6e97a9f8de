/*
 * Base for custom battle term screens that build their parts from named child clips of mAsset_mc.
 * A subclass sets up its asset, assigns the button callbacks, then calls the Add methods it needs.
 * Each Add method wraps one child clip and stores the result in a field, and most also add it to
 * mAsset_mc. The plate, ticker and lists all get the same ICustomBattleArea passed to the
 * constructor. Destroy tears down only the parts that were created and drops the callbacks.
 */
namespace EvdeMex.App.ReversiD.Main.Views
{
	using Main.Helpers;
	using ReversiD.Common.Essentials;
	using Main.Interfaces;
	using pumpkin.display;
	using pumpkin.events;
	using UnityEngine;
	using Main.Utils;
	using Assets;
	using UIControls;
	using System;
	using Utils;
	using ReversiD.Utils;
	using ReversiD.Views;

	public abstract class AbstractCustomBattleTermView : AppDisplayObjectContainer
	{
        //
        // Field
        //
        protected Action<UIButton> mShareButtonCallback;
        protected Action<UIButton> mMemberListButtonCallback;
        protected Action<UIButton> mCancelButtonCallback;
        /// <summary>
        /// Shared data source: the plate, lists and ticker views all read from this, and the ticker
        /// rotations start from its TickerList.
        /// </summary>
        private ICustomBattleArea mArea;

        protected CustomBattleStitcedTickerView mTicker_mc;
        protected CustomBattleStitchedPlateView mPlate_mc;
        protected CustomBattleStitchedPlateWithTickerView mPlateWithTicker_mc;
        protected CustomBattleTop3ListView mTop3ListView_mc;
        protected CustomBattleAdminListView mAdminListView_mc;
        protected CustomBattleRuleListView mRuleListView_mc;

        protected UIShiftDownButton mShareButton;
        protected UIShiftDownButton mMemberListButton;
        protected UIShiftDownButton mCancelButton;


        //
        // Init / Dispose
        //
        public AbstractCustomBattleTermView( ICustomBattleArea area )
        {
            mArea = area;
        }

        /// <summary>
        /// Any Add method that was never called leaves its field null, so each teardown is guarded
        /// and Destroy works whatever subset was built.
        /// </summary>
        override public void Destroy()
		{
            mShareButtonCallback = null;
            mMemberListButtonCallback = null;
            mCancelButtonCallback = null;

            if ( mTicker_mc != null ) mTicker_mc.Destroy();
            if ( mPlate_mc != null ) mPlate_mc.Destroy();
            if ( mPlateWithTicker_mc != null ) mPlateWithTicker_mc.Destroy();
            if ( mRuleListView_mc != null ) mRuleListView_mc.Destroy();
            if ( mTop3ListView_mc != null ) mTop3ListView_mc.Destroy();
            if ( mAdminListView_mc != null ) mAdminListView_mc.Destroy();

            if ( mShareButton != null ) mShareButton.Destroy();
            if ( mMemberListButton != null ) mMemberListButton.Destroy();
            if ( mCancelButton != null ) mCancelButton.Destroy();

            base.Destroy();
		}

		
		/// <summary>
		/// Each Add method reads a named child of mAsset_mc, so the subclass must have its asset in
		/// place before calling it.
		/// </summary>
		protected void AddPlate()
		{
            mPlate_mc = new CustomBattleStitchedPlateView( mArea, mAsset_mc.AsMovieClip( "plate_mc" ) );
            mAsset_mc.addChild( mPlate_mc );
		}

		protected void AddTicker()
		{
			mTicker_mc = new CustomBattleStitcedTickerView( mAsset_mc.AsMovieClip( "ticker_mc" ) );
            // Rotation starts right away, before the view is added, using the area's current
            // TickerList.
            mTicker_mc.StartRotation( mArea.TickerList );
            mAsset_mc.addChild( mTicker_mc );
		}

		protected void AddPlateWithTicker()
		{
			mPlateWithTicker_mc = new CustomBattleStitchedPlateWithTickerView( mArea, mAsset_mc.AsMovieClip( "plate_with_ticker_mc" ) );
            mPlateWithTicker_mc.StartTickerRotation( mArea.TickerList );
            mAsset_mc.addChild( mPlateWithTicker_mc );
		}

        protected void AddAdminList()
        {
            mAdminListView_mc = new CustomBattleAdminListView( mAsset_mc.AsMovieClip( "admin_mc" ), mArea );
            mAsset_mc.addChild( mAdminListView_mc );
        }

        protected void AddTop3List( Action rankingCallback )
        {
            mTop3ListView_mc = new CustomBattleTop3ListView( mAsset_mc.AsMovieClip( "top3_mc" ), mArea, rankingCallback );
            mAsset_mc.addChild( mTop3ListView_mc );
        }

		protected void AddRuleList()
        {
            mRuleListView_mc = new CustomBattleRuleListView( mAsset_mc.AsMovieClip( "rule_mc" ), mArea );
            mAsset_mc.addChild( mRuleListView_mc );
        }

		/// <summary>
		/// The callback is passed by value when the button is made, so mShareButtonCallback must be
		/// assigned first; setting it afterwards does not change this button. The same holds for
		/// the member list and cancel buttons.
		/// </summary>
		protected void AddShareButton()
		{
			// Buttons wrap a clip already in the asset, so unlike the other parts they are not
			// added with addChild.
			mShareButton = new UIShiftDownButton( mAsset_mc.AsMovieClip( "share_btn_mc" ), mShareButtonCallback );
		}

		protected void AddMemberListButton()
		{
			mMemberListButton = new UIShiftDownButton( mAsset_mc.AsMovieClip( "list_btn_mc" ), mMemberListButtonCallback );
		}
		
        protected void AddCancelButton()
        {
            mCancelButton = new UIShiftDownButton(  mAsset_mc.AsMovieClip( "cancel_btn_mc" ), mCancelButtonCallback );
        }
	}
}
