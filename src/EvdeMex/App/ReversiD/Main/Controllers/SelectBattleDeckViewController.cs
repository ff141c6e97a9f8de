/*
 * Pages through a deck list, one deck per horizontal page, so the player can view cards and, when
 * the screen is selectable, pick a deck. On Appear it registers the PvP connectability check and
 * loads the DECK SWF bundle. It fetches the deck list from the server unless one was supplied,
 * registers the area's silver bullets and builds the children. SwitchDeckList picks the own list
 * or the trial list, rebuilds the deck view and the switch button, and jumps to the last used
 * deck. Each page change runs ChangeDeck, which applies any battle deck rule, saves the deck
 * number, fires SwipeDeckCallback and checks whether the deck is complete.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using pumpkin.display;
	using pumpkin.events;
	using UnityEngine;
	using TouchScript.Gestures;
	using TouchScript.Hit;
	using DG.Tweening;
	using EvdeMex.App.ReversiD;
	using EvdeMex.App.ReversiD.Alerts;
	using EvdeMex.App.ReversiD.Assets;
	using EvdeMex.App.ReversiD.Common.Essentials;
	using EvdeMex.App.ReversiD.Common.Interfaces;
	using EvdeMex.App.ReversiD.Main.Helpers;
	using EvdeMex.App.ReversiD.Main.Models;
	using EvdeMex.App.ReversiD.Main.Views;
	using EvdeMex.App.ReversiD.Utils;
	using EvdeMex.App.ReversiD.UIControls;

	public class SelectBattleDeckViewController : PageViewController {
		// PROPERTIES
		// --------------------

		public Rect ContentDisplayRect;

		/// <summary>
		/// SelectDeck calls this directly, so it must be assigned before a deck can be selected.
		/// </summary>
		public Action<ICardDeckList, int> SelectDeckCallback;
		public Action<ICardDeckList, bool, int> SwipeDeckCallback;
		public Action<Content> DeckEditedCallback;
		public bool IsDisposeDeckSWFOnDestroy = true;
        /// <summary>
        /// When true, ChangeDeck stores the shown deck on every page change, and SwitchDeckList
        /// later reopens that deck.
        /// </summary>
        public bool IsSaveDeckNoOnSwipe = true;
		/// <summary>
		/// Passed to the deck view with the incomplete-deck reasons.
		/// </summary>
		public bool IsIncompleteDeckEditabled = true;


		// PROTECTED MEMBERS
		// --------------------
		protected BattleAreaModel mBattleArea;


		// PRIVATE MEMBERS
		// --------------------
		bool mSelectable = true;
		bool mIsUsableTrialDeck;
		/// <summary>
		/// Cleared while a card detail is open, which disables horizontal swiping through
		/// GetHorizontalSwipeEnabled.
		/// </summary>
		bool mIsSwipable = true;

		DeckType mDeckType;

        PvPReadyType mPvPReadyType;

		CardDeckListModel mMyDeckList;
		CardDeckListModel mTrialDeckList;
		/// <summary>
		/// Points to either mMyDeckList or mTrialDeckList; SwitchDeckList sets it.
		/// </summary>
		CardDeckListModel mCurrentDeckList;

		/// <summary>
		/// Ensures SilverBulletRegistry.Reset runs only after this controller has initialized it.
		/// </summary>
		bool mRegisteredSilverBullets;


		// VIEW COMPONENTS
		// --------------------
		DeckView mDeckView_mc;
		MovieClip mSwitchDeckList_btn;


		// CONSTRCTOR/DESTRUCTOR
		// --------------------

		public SelectBattleDeckViewController(DisplayObjectContainer container, bool selectable, DeckType deckType, BattleAreaModel battleArea)
			: base(container, 1, 1) {

			Content = Content.SELECT_BATTLE_DECK;
			Title = "編組選擇";
			mSelectable = selectable;
			mDeckType = deckType;
			mBattleArea = battleArea;
			ContentDisplayRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;

		}
        /// <summary>
        /// The deck type comes from myDeckList.Type, so myDeckList must not be null. The trial list
        /// is kept only when trial decks are usable.
        /// </summary>
        public SelectBattleDeckViewController(DisplayObjectContainer container, PvPReadyType pvpReadyType, bool selectable, bool usableTrialDeck, CardDeckListModel myDeckList,
		                                      CardDeckListModel trialDeckList, BattleAreaModel battleArea)
			: this(container, selectable, myDeckList.Type, battleArea) {

            mPvPReadyType = pvpReadyType;
			mIsUsableTrialDeck = usableTrialDeck;
			mMyDeckList = myDeckList;
			mTrialDeckList = (mIsUsableTrialDeck ? trialDeckList : null);
		}


		// BASE METHOD
		// --------------------
		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
            base.Appear(animated, destinationContent, navigationOptions);
			PvPReadyHelper.RegisterConnectableFunc(IsConnectablePvPServer);
			StartAppearTask();
		}


		public override void Disappear(bool animated) {
			base.Disappear(animated);
			CardThumbnailAnimationSync.Stop();
			ResetSilverBullets();
		}


		public override void Destroy() {
			PvPReadyHelper.UnregisterConnectableFunc(IsConnectablePvPServer);
			CardThumbnailAnimationSync.Stop();
			ResetSilverBullets();
			mMyDeckList = null;
			mTrialDeckList = null;
			DeckEditedCallback = null;
			base.Destroy();
		}

        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            if (mBattleArea != null && mBattleArea.IsEvent)
            {
                return NavigationBarStyle.PURPLE;
            }
            return base.PreferredNavigationBarStyle();
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return mBattleArea == null ? base.PreferredNavigationBarTitleIcon()
                : mBattleArea.IsEvent ? NavigationBarTitleIcon.EVENT : NavigationBarTitleIcon.CARD_BOX;
        }

		// MAIN METHOD
		// --------------------

		public CardDeckListModel GetCurrentDeckList() {
			return mCurrentDeckList;
		}

        public int GetDisplayDeckNo()
        {
            return GetCurrentDeck().No;
        }

		protected virtual bool IsConnectablePvPServer() {
			return false;
		}

		protected override void AddChildren()
		{
			base.AddChildren();
			var deckType = DeckHelper.GetDisplayDeckType(mTrialDeckList);
			SwitchDeckList(deckType);
		}

		protected override void RemoveChildren() {
			base.RemoveChildren();
			RemoveDeckView();
		}

		protected override int GetTotalHorizontalPages() {
			// With no list there are zero pages.
			if (mCurrentDeckList == null) {
				return 0;
			}
			return mCurrentDeckList.DeckCount;
		}
	
		protected override void UpdateHorizontalPage() {
			base.UpdateHorizontalPage();
			// Every page change refreshes the view through ChangeDeck.
			ChangeDeck();
		}

		protected override bool GetHorizontalSwipeEnabled() {
			return (base.GetHorizontalSwipeEnabled() && mIsSwipable);
		}


		void RegisterSilverBullets() {
			mRegisteredSilverBullets = true;
			SilverBulletRegistry.Initialize(mBattleArea.SilverBulletList);
		}
		void ResetSilverBullets() {
			if (mRegisteredSilverBullets) {
				SilverBulletRegistry.Reset();
				mRegisteredSilverBullets = false;
			}
		}


		void StartAppearTask() {
			// A task that is still running is stopped before a new one starts.
			StopAppearTask();
			MainScene.Instance.Lock(true);
			RunAppearTask(
				LoadSwfBundles(LinkageSWF.DECK),
				RetrieveDeckList(),
				Routine.Func(() => {
					MainScene.Instance.Unlock();
					if (mBattleArea != null) {
						// The registry is filled from the area's SilverBulletList while a battle
						// area is set, and cleared otherwise.
						RegisterSilverBullets();
					}
					else {
						ResetSilverBullets();
					}
					AddChildren();
				})
			);
		}

		IEnumerator RetrieveDeckList() {
			// A list that was supplied is used as is. The edit callback in CheckIncompleteDeck
			// sets the list to null so that the next Appear fetches it again.
			if (mMyDeckList != null) {
				yield break;
			}

			// デッキリストをサーバーから取得
			var waiting = true;
			var api = new DeckListAPI(UserManager.Instance.Session);
			api.RegisterCallback(
				(sender, deckValidator) => {
					MainScene.Instance.Unlock();
					mMyDeckList = deckValidator.GetDeckListModel(mDeckType);
					if (mIsUsableTrialDeck) {
						mTrialDeckList = deckValidator.TrialDeckList;
					}
					waiting = false;
				},
				(sender, apiError) => {
					MainScene.Instance.Unlock();
					AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) => {}, "關閉");
				}
			);
			api.Send(mDeckType, false, mIsUsableTrialDeck);
			// Polls once per frame until the success callback sets waiting to false.
			while (waiting) {
				yield return null;
			}
		}

		void SwitchDeckList(DeckType newDeckType) {
			switch (newDeckType) {
			case DeckType.TRIAL_DECK:
				mCurrentDeckList = mTrialDeckList;
				break;
			default:
				mCurrentDeckList = mMyDeckList;
				break;
			}
			// ページコントロール
			ReloadPageControl();

			// デッキ画面
			AddDeckView();

			// 最終使用デッキにする
			CurrentHorizontalPage = DeckHelper.GetLastDeckNo(mCurrentDeckList);
			UpdateHorizontalPage();
		}

		void AddDeckView() {
			CardThumbnailAnimationSync.Start();
			// デッキをビューに追加する
			RemoveDeckView();
			// The selecting view, with its deck-select callback, is used only when selectable and
			// no trial list is present. Otherwise a view-only DeckView is built.
			if (mSelectable && mTrialDeckList == null) {
				mDeckView_mc = new DeckViewSelect(
					(sender, selectedCard, isLongTouch) => SelectCard(selectedCard, isLongTouch),
					sender => {},
					sender => SelectDeck()
				);
				if (mBattleArea != null && !string.IsNullOrEmpty(mBattleArea.StageSelectClick))
				{
					((DeckViewSelect)mDeckView_mc).SeClickEnabled = mBattleArea.StageSelectClick;
				}
			}
			else {
				mDeckView_mc = new DeckView(
					(sender, selectedCard, isLongTouch) => SelectCard(selectedCard, isLongTouch),
					sender => {},
					null
				);
			}
			mDeckView_mc.TrialHelpButtonCallback = ShowDeckDetailAlert;
			AddPageContent(mDeckView_mc);

			// 切り替えボタン
			AddSwitchDeckListButtonIfExsitTrialDeck();

			// サイズ調整
			var margin = 15;
			var pageControlH = GetPageControlHeight();
			// Example: if the page control height is 40, the offset is 40 + 45 = 85. The rect
			// moves down 85 and loses 170 of height, which leaves equal space above and below.
			var deckViewOffsetY = (pageControlH + (margin * 3));
			var deckViewRect = ContentDisplayRect;
			deckViewRect.y += deckViewOffsetY;
			deckViewRect.height -= (deckViewOffsetY * 2);
			// The height of the switch button is reserved inside the rect so that the button fits
			// under the deck view.
			var switchBarheight = (mSwitchDeckList_btn == null ? 0 : mSwitchDeckList_btn.height);
			mDeckView_mc.ContainInRect(deckViewRect, switchBarheight);
			SetPageControlY(mDeckView_mc.y, margin);

			// 切り替えボタン
			if (mSwitchDeckList_btn != null) {
				mView_mc.Scale(mSwitchDeckList_btn, LayoutUtils.MIN_SCALE);
				// Centered horizontally and placed directly under the deck view.
				mSwitchDeckList_btn.x = (LayoutUtils.STAGE_W - mSwitchDeckList_btn.width) * 0.5f;
				mSwitchDeckList_btn.y = mDeckView_mc.y + mDeckView_mc.height;
			}
		}

		void ShowDeckDetailAlert(ICardDeck deck) {
			AlertsFactory.CreateTrialDeckDescription(CameraHelper.AlertLayer, deck);
		}

		void AddSwitchDeckListButtonIfExsitTrialDeck() {
			RemoveSwitchDeckListButton();

			// トライアルデッキが存在しなければ切り替えボタンは出さない
			if (mTrialDeckList == null || mTrialDeckList.DeckCount == 0) {
				return;
			}

			// 切り替えボタンを表示する
			var currentDeckType = mCurrentDeckList.Type;
			// The button always offers the other list type from the one now shown.
			var switchDeckType = (currentDeckType == DeckType.TRIAL_DECK) ? DeckType.NORMAL : DeckType.TRIAL_DECK;
			string linkageName = null;
			switch (switchDeckType) {
			case DeckType.TRIAL_DECK: linkageName = "SwitchTrialDeckButton"; break; // トライアルチケット
			default:                  linkageName = "SwitchMyDeckButton"; break; // メダル
			}
			if (linkageName == null) {
				return;
			}
			mSwitchDeckList_btn = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, linkageName);
			AddPageContent(mSwitchDeckList_btn);

			new UIButton(mSwitchDeckList_btn, sender => SelectSwitchDeckList(switchDeckType));
			// The label shows the type that is now displayed, not the one the button offers.
			mDeckView_mc.ShowDeckTypeLabel(currentDeckType);
		}

		void SelectSwitchDeckList(DeckType newDeckType) {
			SwitchDeckList(newDeckType);
		}

		void RemoveSwitchDeckListButton() {
			if (mSwitchDeckList_btn != null) {
				RemovePageContent(mSwitchDeckList_btn);
				mSwitchDeckList_btn = null;
			}
		}

		void RemoveDeckView() {
			if (mDeckView_mc == null) {
				return;
			}
			mDeckView_mc.Destroy();
			mDeckView_mc = null;
		}

		void SelectCard(ImmutableCardModel selectedCard, bool isLongTouch) {
			// モデル
			var deck = GetCurrentDeck();
			// The card is located in the current deck by its unique id, and that slot's model is
			// then used for the detail.
			var fixture = deck.SearchIndexByUqId(selectedCard.UqId);
			var card = deck[fixture] as MutableCardModel;

			// ビュー
			var isEditableDeck = DeckHelper.EditableDeckType(deck.Type);
			// Swiping and the deck view stay locked until the detail closes. Then both callbacks
			// unlock them and call ChangeDeck to redraw the deck.
			mIsSwipable = false;
			mDeckView_mc.Lock(true);

			if (isEditableDeck) {
				// メダルデッキ
				var cardSpecialInfo = mCurrentDeckList.GetCardSpecialInfo(card);
				// Editable decks show the owned-card detail together with the card's special info
				// from the list.
				PresentPosessionCardDetail(card, cardSpecialInfo, true, () => {
					mIsSwipable = true;
					mDeckView_mc.Lock(false);
					ChangeDeck();
				});
			}
			else {
				// トライアルデッキ
				PresentOthersCardDetail(card, () => {
					mIsSwipable = true;
					mDeckView_mc.Lock(false);
					ChangeDeck();
				});
			}
		}

		void SelectDeck() {

			SelectDeckCallback(mCurrentDeckList, GetCurrentDeck().No);
		}

		void ChangeDeck() {
			// モデル

			var deck = GetBattleRuleDeck();

			// ビュー
			mDeckView_mc.Update(deck);

			// ローカルストレージにデッキナンバーを保存する
			if (IsSaveDeckNoOnSwipe) {
				// A trial deck is saved by its TrialDeckId, and any other deck by its number
				// within the list.
				if (mCurrentDeckList.IsTrial) {
					DeckHelper.SaveLastUseTrialDeckId(deck.TrialDeckId);
				}
				else {
					DeckHelper.SaveLastUseDeckNo(mCurrentDeckList, deck.No);
				}
			}
			// コールバック
			if (SwipeDeckCallback != null)
            {
				SwipeDeckCallback(mCurrentDeckList, deck.Usable(), deck.No);
			}

			CheckIncompleteDeck(deck);
		}

		void CheckIncompleteDeck(ICardDeck targetDeck)
		{
			var reasons = targetDeck.GetIncompleteReasons();
			mDeckView_mc.CheckIncompleteDeck(reasons, IsIncompleteDeckEditabled);

			if (mDeckView_mc.incompleteReasonView != null)
			{
				var reasonView = mDeckView_mc.incompleteReasonView;
				// Editing hides this screen and opens the deck editor modally. When it closes,
				// without DeckEditedCallback the list is dropped and Appear reloads it; otherwise
				// the dismissal content goes to the callback.
				reasonView.SetEditCallback(deck => {
                    Disappear(true);

                    PresentEventDeckModalNavigationController(mDeckType, deck.No, mPvPReadyType, mBattleArea, false, false, sender => {
                        if (DeckEditedCallback == null) {
                            mMyDeckList = null;
                            Appear(true);
                        }
                        else {
                            DeckEditedCallback(sender.ContentAfterDismiss);
                        }
                    });
				});
				reasonView.SetRuleCallback(deck => ShowDeckRuleAlert(deck));
			}
		}


		CardDeckModel GetCurrentDeck() {
			return mCurrentDeckList[CurrentHorizontalPage - 1];
		}


		bool HasBattleDeckRule() {
			return (mBattleArea != null && mBattleArea.DeckRule.HasRule);
		}
		ICardDeck GetBattleRuleDeck() {
			var deck = GetCurrentDeck();
			if (!HasBattleDeckRule()) {
				return deck;
			}
			// When the area has a deck rule, the deck is wrapped with the area's rule model. The
			// view, the usability check and the incompleteness check then all see the rule
			// applied.
			return new BattleRuleCardDeckModel(deck, mBattleArea == null ? null : mBattleArea.DeckRuleModel);
		}


		void ShowDeckRuleAlert(ICardDeck deck) {
			// The area's Regulation text takes precedence; otherwise the deck's own type and
			// regulation text are shown.
			if (mBattleArea != null && !string.IsNullOrEmpty(mBattleArea.Regulation)) {
				AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, true, mBattleArea.Regulation);
			}
			else {
				AlertsFactory.CreateDeckRule(CameraHelper.AlertLayer, deck.Info.Type, deck.Info.RegulationText);
			}
		}
	}
}
