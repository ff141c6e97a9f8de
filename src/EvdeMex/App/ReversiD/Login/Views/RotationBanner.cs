/*
 * Cycles through JSON banner entries, each carrying "image_url" and "link", and shows one image at
 * a time in a clipped strip. The constructor requests every image from the shared ImageStore and
 * subscribes to its event, and a load notice for the current URL refreshes the display.
 * UpdateBanner arms the rotation timeout only after an image is shown, and the timeout advances
 * the index and calls UpdateBanner again, so rotation waits while the current image is missing.
 * Tapping opens the current link, and Destroy unsubscribes and cancels the pending timeout.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;


namespace EvdeMex.App.ReversiD.Login.Views
{
    public class RotationBanner : AppDisplayObjectContainer
    {
        public const int PSD_WIDTH = 1024;
        public const int PSD_HEIGHT = 246;

    	public const int ROTATION_INTERVAL = 7000;

        private List<JSONNode> mBanners;
    	/// <summary>
    	/// Id returned by Timer.SetTimeout, kept so the pending rotation can be cancelled.
    	/// </summary>
    	private int mTimerId;
    	/// <summary>
    	/// Position in mBanners of the entry on screen; it wraps back to 0.
    	/// </summary>
    	private int mIndex;

        private BackgroundView mBg_mc;
        private Banner mBanner_mc;
        private ActivityIndicator mIndicator_mc;


        //--------------------------------------------------
        // public methods
        //--------------------------------------------------

        public RotationBanner( List<JSONNode> banners )
        {
            // The list must hold at least one entry, because UpdateBanner reads entry mIndex,
            // which starts at 0.
            mBanners = banners;

        	// Children and clipRect must exist before UpdateBanner uses them, and the subscription
        	// in LoadBanners must come first so that a later load can refresh the banner.
        	AddChildren();
        	LoadBanners();
        	UpdateBanner();

        	Layout();

            FadeIn(this, 0.3f, 0.3f);
        }

        public override void Destroy()
        {
        	ImageStore.Instance.ImageStoreEvent -= OnImageStore;
        	Timer.ClearTimeout( mTimerId );

            // Both clips are created together in AddChildren, so one null check covers both.
            if ( mBg_mc != null )
            {
                mBg_mc.Destroy();
                mIndicator_mc.Destroy();
                mBg_mc = null;
                mIndicator_mc = null;
            }

            base.Destroy();
        }
        
        public string CurrentImageURL
        {
            get { return (string)mBanners[ mIndex ]["image_url"]; }
        }

        public string CurrentLink
        {
            get { return (string)mBanners[ mIndex ]["link"]; }
        }


        //--------------------------------------------------
        // overriden methods
        //--------------------------------------------------

        protected override void Layout()
        {
            base.Layout();

            mIndicator_mc.x = clipRect.width * 0.5f;
            mIndicator_mc.y = clipRect.height * 0.5f;
        	Scale( mIndicator_mc, LayoutUtils.SCALE_X );
        }



        //--------------------------------------------------
        // private methods
        //--------------------------------------------------

        private void AddChildren()
        {
            mBg_mc = new BackgroundView();
            addChild( mBg_mc );

        	// The strip spans the stage width and the design height scaled by SCALE_X, e.g. 0.5
        	// gives 123.
        	clipRect = new Rect( 0, 0, LayoutUtils.STAGE_W, (float)LayoutUtils.SCALE_X * PSD_HEIGHT );

            mIndicator_mc = new ActivityIndicator( ActivityIndicatorStyle.LOADING );
            addChild( mIndicator_mc );

            // It is added after the indicator, so it sits above the spinner in the child order
            // once a material is set.
            mBanner_mc = new Banner( null, 0 );
            addChild( mBanner_mc );

            mBanner_mc.SetUpButton( (sender) => { Application.OpenURL( CurrentLink ); } );
            mBanner_mc.Button.DisabledColor = Color.white;
        }

        private void LoadBanners()
        {
            ImageStore.Instance.ImageStoreEvent += OnImageStore;

            foreach ( var banner in mBanners )
            {
                ImageStore.Instance.GetImage( (string)banner["image_url"] );
            }
        }
        
        private void OnImageStore( object sender, ImageStoreEventArgs args )
        {
            // Loads for other URLs are ignored here; those images are read from the store when
            // rotation reaches them.
            if ( args.Url == CurrentImageURL )
            {
                UpdateBanner();
            }
        }
        
        private void UpdateBanner()
        {
            var material = ImageStore.Instance.GetImage( CurrentImageURL );

            // With no image yet, the banner is cleared and StartTimer is skipped, so rotation
            // resumes only after OnImageStore reports this URL.
            if ( material == null )
            {
                mBanner_mc.SetMaterial( null );
                return;
            }

            mBanner_mc.SetMaterial( material );

            // Cover scaling: with a 1000x246 strip, an 800x100 image first becomes 1000x125, and
            // because that is too short it becomes 1968x246, giving x = -484; the overflow is cut
            // off by clipRect.
            mBanner_mc.width = clipRect.width;
            mBanner_mc.scaleY = mBanner_mc.scaleX;

            if ( mBanner_mc.height < clipRect.height )
            {
                mBanner_mc.height = clipRect.height;
                mBanner_mc.scaleX = mBanner_mc.scaleY;
            }

            mBanner_mc.x = ( clipRect.width - mBanner_mc.width ) * 0.5f;
            mBanner_mc.y = ( clipRect.height - mBanner_mc.height ) * 0.5f;

            mBanner_mc.Button.Enabled = !string.IsNullOrEmpty( CurrentLink );

            StartTimer();
        }

        private void StartTimer()
        {
        	// A single banner never rotates. Clearing first keeps only one timeout pending when
        	// OnImageStore triggers UpdateBanner again.
        	if ( mBanners.Count > 1 )
        	{
        		Timer.ClearTimeout( mTimerId );
        		mTimerId = Timer.SetTimeout( ROTATION_INTERVAL, RotateBanners, "RotationBanner" );
        	}
        }

        private void RotateBanners()
        {
            // With three banners the index runs 0, 1, 2, 0.
            mIndex += 1;

            if ( mIndex >= mBanners.Count )
            {
                mIndex = 0;
            }

            UpdateBanner();
        }
    }
}
