/*
 * Provides the base screen controller for a tab and navigation based UI built on a display-object
 * tree: the constructor builds a view and attaches it to the given container, Appear and Disappear
 * toggle it and record the navigation options and destination content, and Destroy tears down the
 * view, loaded bundles, the running appear coroutine and any open card detail. Subclasses pass
 * coroutines to RunAppearTask, which runs them in a queue behind a wait for resource unloading;
 * the bundle loaders and the asset, login bonus and news checks are written to be queued there.
 * Other helpers open modals (web view, purchase, card detail, event deck) whose close callbacks
 * destroy the modal controller and then notify the caller. Shared state is the single card detail
 * controller slot and the bonus plate added to the navigation bar.
 */
using pumpkin.display;
using pumpkin.geom;
using pumpkin.tweener;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Prefs;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
	public class AppViewController
	{
		public const float UNLOCK_DELAY_TIME = 500f;

		/// <summary>
		/// Non-null means LoadSwfBundles has already run, so later loads are skipped and
		/// UnloadSwfBundles knows which set to release.
		/// </summary>
		private string[][] mSwfBundles;
		/// <summary>
		/// Same role as mSwfBundles, for the UGUI bundles handled by LoadUGUIBundles and
		/// UnloadUGUIBundles.
		/// </summary>
		private string[] mUGUIBundles;
		/// <summary>
		/// Holds at most one card detail modal; every Present*CardDetail method destroys the
		/// current one before creating a new one.
		/// </summary>
		private CardDetailViewController mCardDetailController;
		/// <summary>
		/// Handle of the coroutine started by RunAppearTask, kept so StopAppearTask can cancel it.
		/// </summary>
		private Routine mAppearTask;

		/// <summary>
		/// Parent the view is attached to; RemoveView detaches the view and clears this reference.
		/// </summary>
		protected DisplayObjectContainer mContainer_mc;
		protected AppDisplayObjectContainer mView_mc;
		protected BonusPlateView mBonusPlateView_mc;
		/// <summary>
		/// Set by Appear and reset to Content.UNKNOWN by Disappear and Destroy.
		/// </summary>
		protected Content mDestinationContent;
		/// <summary>
		/// Backing field for CurrentNavigationOptions, which never hands out null.
		/// </summary>
		private INavigationOptions mNavigationOptions;

		/// <summary>
		/// LoadView is virtual and runs here, so in a subclass its override, along with the
		/// Preferred and ContentRequired hooks it calls, runs before that subclass's constructor
		/// body.
		/// </summary>
		public AppViewController( DisplayObjectContainer container )
		{
			mContainer_mc = container;
			LoadView();
		}

		public bool IsModal
		{
			get
			{
				// True only when the owning navigation controller is a ModalNavigationController.
				return ( NavigationController != null ) && ( NavigationController is ModalNavigationController );
			}
		}

		/// <summary>
		/// Hides the modal stack without animation and destroys it; on a non-modal controller
		/// nothing happens.
		/// </summary>
		public void DestroyModal()
		{
			if ( IsModal )
			{
				NavigationController.Disappear( false );
				NavigationController.Destroy();
			}
		}

		public INavigationOptions CurrentNavigationOptions
		{
			get
			{
				// Substitutes NavigationOptions.NullOptions so callers can read options without
				// null checks.
				return ( ( mNavigationOptions == null ) ? NavigationOptions.NullOptions : mNavigationOptions );
			}
			set
			{
				mNavigationOptions = ( ( value == null ) ? NavigationOptions.NullOptions : value );
			}
		}

		public Content Content {
			get;
			protected set;
		}

		public AppDisplayObjectContainer View
		{
			get { return mView_mc; }
		}

		/// <summary>
		/// Passing null returns before TabBarController is updated, so the previous tab bar
		/// reference is kept.
		/// </summary>
		public void SetUpNavigationController( AppNavigationController navController )
		{
			NavigationController = navController;

			if ( NavigationController == null )
			{
				return;
			}

			TabBarController = NavigationController.TabBarController;
		}

		/// <summary>
		/// Base behaviour only shows the view, syncs the navigation bar detail with Title and
		/// records the options and destination for this appearance.
		/// </summary>
		public virtual void Appear( bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null )
		{
			mView_mc.visible = true;

			if ( HasNavigationBar )
			{
				// With no Title the navigation bar hides its detail part.
				NavigationController.NavigationBar.HiddenDetail = Title == null;
			}

			CurrentNavigationOptions = navigationOptions;
			mDestinationContent = destinationContent;
		}

		public virtual void Disappear( bool animated )
		{
			// Runs first because removing the plate goes through
			// NavigationController.NavigationBar.
			RemoveBonusPlateFromNavigationBar();

			// mView_mc is null once RemoveView has run during Destroy.
			if ( mView_mc != null )
			{
				mView_mc.visible = false;
			}

			CurrentNavigationOptions = null;
			mDestinationContent = Content.UNKNOWN;
		}

		public virtual void Destroy()
		{
			// Must precede clearing NavigationController at the later step, since the plate is
			// removed through the navigation bar.
			RemoveBonusPlateFromNavigationBar();

			RemoveView();

			NavigationController = null;
			TabBarController = null;

			// Releases only what the Load*Bundles coroutines recorded; with nothing recorded these
			// calls just clear the fields.
			UnloadSwfBundles();
			UnloadUGUIBundles();
			StopAppearTask();

			// A null controller is ignored by DestroyCardDetailViewController.
			DestroyCardDetailViewController( mCardDetailController );
			mCardDetailController = null;

			CurrentNavigationOptions = null;
			mDestinationContent = Content.UNKNOWN;
		}

		public virtual string Title {
			get;
			set;
		}

		public bool HasNavigationBar
		{
			get
			{
				return ( NavigationController != null ) && ( NavigationController.NavigationBar != null );
			}
		}

		public AppNavigationController NavigationController {
			get;
			private set;
		}

		public MainTabBarController TabBarController {
			get;
			protected set;
		}

		/// <summary>
		/// Empty hook; subclasses override it to block or allow input on their own content.
		/// </summary>
		public virtual void Lock( bool locked )
		{
		}

		/// <summary>
		/// Default hooks from here on describe how this screen wants the back button, profile
		/// header, navigation bar and background treated; subclasses override individual ones.
		/// </summary>
		public virtual bool BackableByAndroidBackButton()
		{
			return true;
		}

		public virtual bool ProfileHeaderHidden()
		{
			return true;
		}

		public virtual bool ProfileHeaderShadowHidden()
		{
			return true;
		}

		public virtual Color PreferredNavigationBarTitleColor()
		{
			return ReversidText.COLOR_BROWN_LIGHT;
		}

		public virtual string PreferredNavigationBarSubTitle()
		{
			return null;
		}

		public virtual BackgroundStyle PreferredMainSceneBackgroundStyle()
		{
			return BackgroundStyle.PATTERN_BROWN;
		}

		public virtual NavigationBarStyle PreferredNavigationBarStyle()
		{
			return NavigationBarStyle.BROWN;
		}

		public virtual bool PreferredNavigationBarShadowHidden()
		{
			return false;
		}

		public virtual NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
		{
			return NavigationBarTitleIcon.UNKNOWN;
		}

		/// <summary>
		/// Shows the max box slot alert built from the user's current normal and reinforce card
		/// counts and slot limit. Button 0 uses the add-slot item and reports its success; buttons
		/// 1 and 2 switch to the card box power-up or sale screen and report false; any other index
		/// reports false.
		/// </summary>
		public void ConfirmMaxBoxSlot( Action<bool> addCardBoxCallback, Action<int> selectAlertButtonCallback = null )
		{
			AlertsFactory.CreateMaxBoxSlot( CameraHelper.AlertLayer, UserManager.Instance.User.CurrentNormalCard, UserManager.Instance.User.CurrentReinforceCard, UserManager.Instance.User.MaxBoxSlot, delegate( IAlert sender, int index ) {

				switch ( index )
				{
					case 2:
						if ( TabBarController != null )
						{
							TabBarController.Select( TabContent.CARD_BOX, Content.CARD_BOX_SALE );
						}
						// No slot was added, so false is reported; the tab switch happens only
						// when a tab bar controller is set, but the callback fires either way.
						addCardBoxCallback( false );
						break;

					case 1:
						if ( TabBarController != null )
						{
							TabBarController.Select( TabContent.CARD_BOX, Content.CARD_BOX_POWER_UP_TOP );
						}
						addCardBoxCallback( false );
						break;

					case 0:
						UseAddMaxBoxSlot( null, ( bool success ) => {

							addCardBoxCallback( success );
						} );
						break;

					default:
						addCardBoxCallback( false );
						break;
				}

				// Runs right after the switch, so for button 0 it fires before the item flow
				// reports its result.
				if ( selectAlertButtonCallback != null )
				{
					selectAlertButtonCallback( index );
				}
			} );
		}

		/// <summary>
		/// Consulted by LoadView during construction; the shadow is added only when this returns
		/// true and PreferredNavigationBarShadowHidden also returns true.
		/// </summary>
		protected virtual bool ContentNavigationBarShadowRequired()
		{
			return false;
		}

		/// <summary>
		/// Builds a queue whose first entry waits for resource unloading, then the given tasks in
		/// order, and passes it to Routine.Serial; e.g. tasks (A, B) give the queue
		/// WaitForUnloading, A, B.
		/// </summary>
		protected void RunAppearTask( params IEnumerator[] tasks )
		{
			var queue = new Queue<IEnumerator>();
			queue.Enqueue( WaitForUnloading() );
			for ( int i = 0, max = tasks.Length; i < max; i++ )
			{
				queue.Enqueue( tasks[i] );
			}

			mAppearTask = Routine.Serial(queue);
			UnityUtils.StartCoroutine( mAppearTask );
		}

		private IEnumerator WaitForUnloading()
		{
			// Waits frame by frame until no unload is running.
			while ( STResources.IsUnloading() )
			{
				yield return null;
			}
		}

		/// <summary>
		/// Safe to call repeatedly; the handle is cleared after stopping.
		/// </summary>
		protected void StopAppearTask()
		{
			if ( mAppearTask != null )
			{
				UnityUtils.StopCoroutine( mAppearTask );
				mAppearTask = null;
			}
		}

		/// <summary>
		/// Loads only once: the field is set before loading finishes, so any later call, even with
		/// different bundles or while the first load is still running, returns at once until
		/// UnloadSwfBundles clears it.
		/// </summary>
		protected IEnumerator LoadSwfBundles( params string[][] swfBundles )
		{
			if ( mSwfBundles != null )
			{
				yield break;
			}

			mSwfBundles = swfBundles;

			AssetBundleSearchAssetsOperation request = LinkageSWF.LoadSwfs( mSwfBundles );
			// Polls the operation once per frame until it reports completion.
			while ( request.keepWaiting )
			{
				yield return null;
			}
		}

		protected void UnloadSwfBundles()
		{
			if ( mSwfBundles != null )
			{
				LinkageSWF.UnloadSwfs( mSwfBundles );
			}

			mSwfBundles = null;
		}

		/// <summary>
		/// Follows the same load-once rule as LoadSwfBundles, for UGUI bundles.
		/// </summary>
		protected IEnumerator LoadUGUIBundles( params string[] uguiBundles )
		{
			if ( mUGUIBundles != null )
			{
				yield break;
			}

			mUGUIBundles = uguiBundles;

			AssetBundleSearchAssetsOperation request = AssetBundleUtils.LoadUGUIBundles( mUGUIBundles );
			while ( request.keepWaiting )
			{
				yield return null;
			}
		}

		protected void UnloadUGUIBundles()
		{
			if ( mUGUIBundles != null )
			{
				AssetBundleUtils.UnloadUGUIBundles( mUGUIBundles );
			}

			mUGUIBundles = null;
		}

		/// <summary>
		/// Ends only when the check reports no modification. When assets changed, checking stays
		/// true, so the queued appear sequence stops here and the alert's button sends the app back
		/// to the title with the current tab.
		/// </summary>
		protected IEnumerator CheckAssetLastModified()
		{
			bool checking = true;
			AssetLastModifiedHelper.Check( ( bool modified ) => {

				if ( modified )
				{
					// The scene is unlocked before the alert is shown.
					MainScene.Instance.Unlock();

					// NOTE: 更新があった時の遷移先
					//       本当は必要なデータだけを読み込んで、どのビューでも再描画できるようにした方が良いが、
					//       処理過負荷の観点から、強制で"タイトル画面"に戻す
					AlertsFactory.CreateAssetModified( CameraHelper.AlertLayer, ( IAlert sender, int index ) => {

						TabContent currentTab = TabBarController.SelectedTabContent;
						MainScene.Instance.BackToTitle( currentTab, true );
					} );
				}
				else
				{
					checking = false;
				}
			} );

			while ( checking )
			{
				yield return null;
			}
		}

		protected IEnumerator CheckLoginBonus()
		{
			// Skips straight to completion when first play is not completed; otherwise waits for
			// the login bonus controller to finish.
			bool checking = FirstPlayHelper.Completed;
			if ( checking )
			{
				LoginBonusController controller = null;
				controller = new LoginBonusController( CameraHelper.ModalLayer );
				controller.Appear( false, Content.UNKNOWN, null );
				controller.Check( () => {
					// The controller is destroyed inside its own completion callback, and the
					// scene is locked again before the coroutine resumes.
					controller.Destroy();
					checking = false;
					controller = null;

					MainScene.Instance.Lock( true );
				} );
			}

			while ( checking )
			{
				yield return null;
			}
		}

		/// <summary>
		/// Skips the check when first play is incomplete or requiredCheck is false; otherwise, if
		/// news is required, unlocks the scene and waits until the news web view is closed, which
		/// relocks it.
		/// </summary>
		protected IEnumerator CheckNews( bool requiredCheck = true )
		{
			bool checking = true;
			if ( FirstPlayHelper.Completed && requiredCheck )
			{
				NewsCheckHelper.Check( ( bool reqiured ) => {

					if ( reqiured )
					{
						MainScene.Instance.Unlock();

						PresentModalWebViewController( CameraHelper.ModalLayer, Content.WEBVIEW_NEWS, null, ( object param ) => {

							MainScene.Instance.Lock( true );

							checking = false;
						} );
					}
					else
					{
						checking = false;
					}
				} );
			}
			else
			{
				checking = false;
			}

			while ( checking )
			{
				yield return null;
			}
		}

		/// <summary>
		/// Returns early if a view already exists. The optional shadow clip sits just below the
		/// navigation bar height and is stretched to the stage width.
		/// </summary>
		protected virtual void LoadView()
		{
			if ( mView_mc != null )
			{
				return;
			}

			mView_mc = new AppDisplayObjectContainer();
			mContainer_mc.addChild( mView_mc );

			if ( PreferredNavigationBarShadowHidden() && ContentNavigationBarShadowRequired() )
			{
				MovieClip shadow_mc = LinkageSWF.CreateMovieClip( LinkageSWF.EMBED_ASSETS, "NavigationBarBase_Shadow" );
				mView_mc.addChild( shadow_mc );

				shadow_mc.y = LayoutUtils.NAV_BAR_H;
				LayoutUtils.FitToStageWidth( shadow_mc );
			}
		}

		protected void DisconnectPvP()
		{
			PvPReadyHelper.ActivatePvPLive( false );
		}

		protected void ConnectPvP()
		{
			PvPReadyHelper.ActivatePvPLive( true );
		}

		/// <summary>
		/// The controller variable is declared before construction so the close lambda can refer to
		/// it; the lambda destroys the web view before the caller's callback runs.
		/// </summary>
		protected void PresentModalWebViewController( DisplayObjectContainer container, Content content, string url = null, Action<object> closeCallback = null )
		{
			ModalWebViewController controller = null;
			controller = new ModalWebViewController( container, content, url, ( object param ) => {

				controller.Destroy();
				controller = null;

				if ( closeCallback != null )
				{
					closeCallback( param );
				}
			} );

			controller.Appear( true, Content.UNKNOWN, null );
		}

		/// <summary>
		/// Locks the scene while validating and unlocks when a reason arrives. For the two PvP
		/// penalty reasons and the unfinished CPU battle the callback is not called; those alerts
		/// may instead resume a battle.
		/// </summary>
		protected void CheckCanPlayBattle( int requireStamina, Action<BattleDisableReason> callback )
		{
			MainScene.Instance.Lock( true );

			CanBattleValidator.Check( requireStamina, ( BattleDisableReason reason ) => {

				MainScene.Instance.Unlock();

				switch ( reason )
				{
					case BattleDisableReason.PVP_PENALTY_NOW:
						AlertsFactory.CreatePvPPenaltyNow( CameraHelper.AlertLayer, ( IAlert sender, int index ) => {
							// NOP
						} );
						break;
					
					case BattleDisableReason.PVP_PENALTY_RESULT:
						AlertsFactory.CreatePvPPenaltyComplete( CameraHelper.AlertLayer, ( IAlert sender, int index ) => {
							// Only a positive choice resumes the pending PvP battle.
							if ( sender.IsSelectPositive )
							{
								BattleNavigationHelper.ResumePvPBattle();
							}
						} );
						break;

					case BattleDisableReason.EXIST_UNCOMPLETE_CPU_BATTLE:
						AlertsFactory.CreateExistUncompleteBattle( CameraHelper.AlertLayer, ( IAlert sender, int index ) => {
							// Selecting close resumes the unfinished quest battle.
							if ( sender.IsSelectClose )
							{
								BattleNavigationHelper.ResumeQuestBattle();
							}
						} );
						break;

					case BattleDisableReason.MAX_BOX_SLOT:
						// After a slot is added the whole validation runs again, so other
						// conditions are rechecked; failure reports the original reason.
						ConfirmMaxBoxSlot( ( bool success ) => {

							if ( success )
							{
								CheckCanPlayBattle( requireStamina, callback );
							}
							else
							{
								callback( reason );
							}
						} );
						break;

					case BattleDisableReason.STAMINA_CONSUMED:
						// Same retry pattern as the box slot case, after a stamina recovery item.
						UseStaminaRecovery( null, StaminaRecoveryReason.BATTLE, ( bool success ) => {

							if ( success )
							{
								CheckCanPlayBattle( requireStamina, callback );
							}
							else
							{
								callback( reason );
							}
						} );
						break;

					case BattleDisableReason.STAMINA_SHORT:
						// Whichever button is pressed, the caller gets STAMINA_SHORT.
						AlertsFactory.CreateShortStamina( CameraHelper.AlertLayer, requireStamina, ( IAlert alert, int index ) => {
							callback( reason );
						} );
						break;

					case BattleDisableReason.OK:
						callback( reason );
						break;
				}
			} );
		}

		protected void PresentModalPurchaseController( bool closeOnPurchased = false, bool connectLiveServerOnDestroy = true, ImmutablePurchaseSaleModel saleProduct = null, Content destinationContent = Content.UNKNOWN, Action<bool, Content> closeCallback = null )
		{
			PurchaseNavigationController controller = null;
			// Destroys the purchase controller first, then forwards whether a purchase happened
			// and the content to move to.
			controller = new PurchaseNavigationController( CameraHelper.ModalLayer, closeOnPurchased, connectLiveServerOnDestroy, saleProduct, ( bool purchased, Content toContent ) => {

				controller.Destroy();
				controller = null;

				if ( closeCallback != null )
				{
					closeCallback( purchased, toContent );
				}
			} );

			controller.Appear( true, destinationContent );
		}

		/// <summary>
		/// Replaces any open card detail; closing goes through CloseCharaDetail, which clears the
		/// shared slot.
		/// </summary>
		protected void PresentReferenceCardDetail( string referenceCardId, Action closeCallback = null )
		{
			DestroyCardDetailViewController( mCardDetailController );

			mCardDetailController = new ReferenceCardDetailViewController( CameraHelper.ModalLayer, referenceCardId, ( CardDetailViewController sender ) => {

				CloseCharaDetail(closeCallback);
			} );
			mCardDetailController.Appear( true, Content.UNKNOWN, null );
		}

		protected void PresentOthersCardDetail( MutableCardModel card, Action closeCallback = null )
		{
			DestroyCardDetailViewController( mCardDetailController );

			mCardDetailController = new OthersCardDetailViewController( CameraHelper.ModalLayer, card, ( CardDetailViewController sender ) => {

				CloseCharaDetail( closeCallback );
			} );
			mCardDetailController.Appear( true, Content.UNKNOWN, null );
		}

		protected void PresentPosessionCardDetail( MutableCardModel card, CardSpecialInfo specialInfo, bool editable, Action closeCallback = null )
		{
			DestroyCardDetailViewController( mCardDetailController );

			mCardDetailController = new PosessionCardDetailViewController( CameraHelper.ModalLayer, card, specialInfo, editable, ( CardDetailViewController sender ) => {

				CloseCharaDetail( closeCallback );
			} );
			mCardDetailController.Appear( true, Content.UNKNOWN, null );
		}

		/// <summary>
		/// On close, navigation happens only when a deck validator and a target card exist and the
		/// requested content is power-up, evolution or event notification detail; e.g. a request
		/// for DECK_FORMATION becomes UNKNOWN and the detail simply closes and reports the sold
		/// card.
		/// </summary>
		protected void PresentNavigatablePosessionCardDetail( MutableCardModel card, CardSpecialInfo specialInfo, bool editable
			, DeckValidator deckValidator
			, Action<Content, ImmutableCardModel> beforeNavigationCallback
			, Action<ImmutableCardModel> closeCallback )
		{
			DestroyCardDetailViewController( mCardDetailController );

			mCardDetailController = new PosessionCardDetailViewController( CameraHelper.ModalLayer, card, specialInfo, editable, ( CardDetailViewController sender ) => {

				Content nextContent = mCardDetailController.WantsNavigateContentWhenClosed;
				ImmutableCardModel nextContentNavigateCard = mCardDetailController.WantsNavigateCardWhenClosed;
				if ( ( deckValidator == null ) || ( nextContentNavigateCard == null ) )
				{
					nextContent = Content.UNKNOWN;
				}

				if ( ( nextContent != Content.CARD_BOX_POWER_UP_TOP ) && ( nextContent != Content.CARD_BOX_EVOLUTION_TOP ) && ( nextContent != Content.CARD_BOX_EVENT_NOTIFICATION_DETAIL ) )
				{
					nextContent = Content.UNKNOWN;
				}

				if ( nextContent != Content.UNKNOWN )
				{
					if ( beforeNavigationCallback != null )
					{
						beforeNavigationCallback( nextContent, nextContentNavigateCard );
					}

					// NOTE: 強化・進化は遷移して戻る際に状態がリセットされるので、キャラ詳細の表示を引き継ぐ
					NavigationOptions options = new NavigationOptions();
					options.CardUqId = card.UqId;
					// The event notification screen is keyed by the card's notification target id
					// instead of its own id.
					if ( nextContent == Content.CARD_BOX_EVENT_NOTIFICATION_DETAIL )
					{
						options.CardId = card.NotificationTargetCardId;
					}
					else
					{
						options.CardId = card.Id;
					}
					MainSceneHelper.SelectTab( TabContent.CARD_BOX, nextContent, options );
				}
				else
				{
					// Read before the controller is destroyed below.
					ImmutableCardModel saledCard = sender.SaledCard;
					DestroyCardDetailViewController( mCardDetailController, () => {

						mCardDetailController = null;

						if ( closeCallback != null )
						{
							closeCallback( saledCard );
						}
					} );
				}
			} );
			// Set after construction and before Appear.
			mCardDetailController.SetDeckValidator( deckValidator );
			mCardDetailController.Appear( true, Content.UNKNOWN, null );
		}

		/// <summary>
		/// Hides with animation, destroys, then calls closeCallback synchronously. Clearing the
		/// parameter does not touch the caller's field, so callers clear mCardDetailController in
		/// the callback; with a null controller the callback is not called.
		/// </summary>
		protected void DestroyCardDetailViewController( CardDetailViewController controller, Action closeCallback = null )
		{
			if ( controller == null )
			{
				return;
			}

			controller.Disappear( true );
			controller.Destroy();
			controller = null;

			if ( closeCallback != null )
			{
				closeCallback();
			}
		}

		/// <summary>
		/// The item controller is destroyed before the result is passed on; callers in this class
		/// pass a null list.
		/// </summary>
		protected void UseAddMaxBoxSlot( ImmutableVCItemListModel list, Action<bool> callback )
		{
			UseVCItemController controller = null;
			controller = new UseVCItemController( CameraHelper.ModalLayer );
			controller.StartUseItem( list, VCItemId.ADDCARDBOXSLOT, ( bool isSuccess ) => {

				controller.Destroy();
				callback( isSuccess );
			} );
		}

		protected void UseStaminaRecovery( ImmutableVCItemListModel list, StaminaRecoveryReason reason, Action<bool> callback )
		{
			// At max stamina no item flow starts: an alert is shown and false is reported at once.
			if ( UserManager.Instance.User.IsMaxStamina )
			{
				AlertsFactory.CreateAlreadyMaxStamina( CameraHelper.AlertLayer );
				callback( false );
				return;
			}

			UseVCItemController controller = null;
			controller = new UseVCItemController( CameraHelper.ModalLayer );
			controller.StaminaRecoveryReason = reason;
			controller.StartUseItem( list, VCItemId.RECOVERY, ( bool isSuccess ) => {

				controller.Destroy();
				callback( isSuccess );
			} );
		}

		/// <summary>
		/// completeCallback runs either immediately, when first play is incomplete or no panel is
		/// needed for this status, or from the panel's close callback.
		/// </summary>
		protected void ShowLiliaNavPanelIfRequired( LiliaStatusBit liliaStatus, Action completeCallback = null )
		{
			if ( ( !FirstPlayHelper.Completed )
			    || ( !LiliaNavHelper.RequiredNavigationPanelAt( liliaStatus ) ) )
			{
				if ( completeCallback != null )
				{
					completeCallback();
				}

				return;
			}

			LiliaNavPanelViewController.Create( CameraHelper.ModalLayer, liliaStatus, () => {

				if ( completeCallback != null )
				{
					completeCallback();
				}
			} );
		}

		/// <summary>
		/// Does nothing without a tab bar controller; otherwise opens deck formation with the deck
		/// number in the options.
		/// </summary>
		protected void JumpToCardBoxDeckFormation( int targetDeckNo )
		{
			if ( TabBarController != null )
			{
				NavigationOptions options = new NavigationOptions();
				options.DeckNo = targetDeckNo;

				TabBarController.Select( TabContent.CARD_BOX, Content.DECK_FORMATION, options );
			}
		}

		/// <summary>
		/// Hides the UI layer and background while the event deck modal is up and restores them on
		/// dismiss; dismissCallback receives the navigation controller before it is destroyed, so
		/// its state can still be read.
		/// </summary>
		protected void PresentEventDeckModalNavigationController( DeckType targetDeckType, int targetDeckNo, PvPReadyType targetPvPReadyType, BattleAreaModel targetBattleArea, bool connectLiveServerOnDismiss, bool clearAllMaterialsOnDestroy, Action<EventDeckModalNavigationController> dismissCallback )
		{
			CameraHelper.UILayer.visible = false;
			MainScene.Instance.HiddenBackground = true;

			EventDeckModalNavigationController nav = null;
			nav = new EventDeckModalNavigationController( CameraHelper.ModalLayer, targetDeckType, targetPvPReadyType, targetBattleArea, connectLiveServerOnDismiss, clearAllMaterialsOnDestroy, ( EventDeckModalNavigationController newDeckValidator ) => {

				CameraHelper.UILayer.visible = true;
				MainScene.Instance.HiddenBackground = false;

				if ( dismissCallback != null )
				{
					dismissCallback( nav );
				}

				nav.Destroy();
				nav = null;
			} );

			NavigationOptions options = new NavigationOptions();
			options.DeckNo = targetDeckNo;

			nav.Appear( true, Content.UNKNOWN, options );
		}

		/// <summary>
		/// A null list leaves any current plate; an empty list or a missing navigation bar removes
		/// the current plate and adds none.
		/// </summary>
		protected void AddBonusPlateToNavigationBar( List<IBonus> bonus )
		{
			if ( bonus == null )
			{
				return;
			}

			RemoveBonusPlateFromNavigationBar();
			if ( HasNavigationBar && ( bonus.Count > 0 ) )
			{
				mBonusPlateView_mc = new BonusPlateView( bonus );
				NavigationController.NavigationBar.addChild( mBonusPlateView_mc );
			}
		}

		protected void RemoveBonusPlateFromNavigationBar()
		{
			// The plate is destroyed before being removed from the navigation bar it was added to.
			if ( mBonusPlateView_mc != null )
			{
				mBonusPlateView_mc.Destroy();
				NavigationController.NavigationBar.removeChild( mBonusPlateView_mc );
				mBonusPlateView_mc = null;
			}
		}

		/// <summary>
		/// Marks the channel as read before opening it and records the server clock time when the
		/// web view closes.
		/// </summary>
		protected void PresentReversiChannel( Action<object> finishCallback = null )
		{
			UserManager.Instance.ReadReversiChannel();

			PresentModalWebViewController( CameraHelper.ModalLayer, Content.WEBVIEW, StaticData.Instance.ReversiChannelURL, ( object param ) => {

				UserPrefs.ReversiChCheckedTime = APIClock.Instance.Now;
				if ( finishCallback != null )
				{
					finishCallback( param );
				}
			} );
		}

		private void RemoveView()
		{
			if ( mView_mc == null )
			{
				return;
			}

			// Tweens on the view are removed before it is destroyed and detached.
			Tweener.removeTweens( mView_mc );
			mView_mc.Destroy();
			mContainer_mc.removeChild( mView_mc );
			mContainer_mc = null;
			mView_mc = null;
		}

		private void CloseCharaDetail( Action closeCallback )
		{
			DestroyCardDetailViewController( mCardDetailController, () => {

				mCardDetailController = null;

				if ( closeCallback != null )
				{
					closeCallback();
				}
			} );
		}
	}
}
