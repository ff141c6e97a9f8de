/*
 * Base for screens that show one battle area: it builds a header in the navigation bar, offers a
 * description button, checks session and entry rules, and drives the path from deck choice to a
 * CPU battle. PushSelectDeckViewController disconnects PvP and opens deck selection; a tower area
 * goes straight to ReadyToQuestBattle, while other areas pass through helper selection first.
 * ReadyToQuestBattle fetches deck details through BattleDeckAPI with the scene locked, then
 * MoveToCpuBattle builds the battle model and navigates. Appear reconnects PvP, while Disappear
 * and Destroy remove the right bar item and the views, and Destroy also unloads any audio banks
 * listed in mLoadedAudioBankNames.
 */
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using System;
using System.Collections;

namespace EvdeMex.App.ReversiD.Main.Controllers {
	public abstract class AbstractBattleDetailViewController : AppViewController {

		protected BattleAreaModel mArea;
		
		protected BattleAreaHeaderView mHeaderView_mc;

		/// <summary>
		/// Destroy unloads these banks and then nulls the field, so they are unloaded at most once.
		/// </summary>
		private string[] mLoadedAudioBankNames;

		public AbstractBattleDetailViewController(DisplayObjectContainer container, Content content, BattleAreaModel area) : base(container) {
			this.Content = content;
			this.Title = "活動";
			mArea = area;
		}

		public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null) {
			base.Appear(animated, destinationContent, navigationOptions);
			ConnectPvP();
		}
		
		public override void Disappear(bool animated) {
			base.Disappear(animated);
			RemoveNavigationBarRightItem();
			RemoveViews();
		}
		
		public override void Destroy() {
			RemoveNavigationBarRightItem();
			RemoveViews();
			if (mLoadedAudioBankNames != null) {
				AudioUtils.UnloadBanks(mLoadedAudioBankNames);
				mLoadedAudioBankNames = null;
			}
			base.Destroy();
		}

		public override bool ProfileHeaderHidden() {
			return false;
		}
		
		public override NavigationBarStyle PreferredNavigationBarStyle() {
			// Event areas use the purple bar and the event icon; a null area falls back to the
			// base style.
			if (mArea != null && mArea.IsEvent) {
				return NavigationBarStyle.PURPLE;
			}
			return base.PreferredNavigationBarStyle();
		}
		
		public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon() {
			if (mArea == null) {
				return base.PreferredNavigationBarTitleIcon();
			}
			return (mArea.IsEvent) 
				? NavigationBarTitleIcon.EVENT 
				: NavigationBarTitleIcon.QUEST; 
		}
		
		protected virtual void AddViews() {
			// Clearing first keeps repeated calls from stacking a second header on the bar.
			RemoveViews();
			AddHeaderView();
		}

		protected virtual void RemoveViews() {
			RemoveHeaderView();
		}

		protected UnityEngine.Rect GetContentRect() {
			var headerBannerTopMargin = GetHeaderBannerBottom();
			return LayoutUtils.CalculateContentRect(headerBannerTopMargin, LayoutUtils.TAB_BAR_H);
		}

		protected float GetHeaderBannerBottom() {
			// Needs mHeaderView_mc to be set by AddHeaderView first. The result is the nav bar
			// height, minus the header's shadow overlap, plus the profile header height;
			// GetContentRect uses it as the top margin, with the tab bar height as the bottom
			// margin.
			return this.NavigationController.NavigationBar.height - mHeaderView_mc.ShadowOffset + LayoutUtils.PROFILE_HEADER_H;
		}

		protected void UpdateBattleAreaModel() {
			mArea.UpdateAll();
		}
		
		protected void AddHeaderView() {
			RemoveHeaderView();
			mHeaderView_mc = CreateHeaderView();
			this.NavigationController.NavigationBar.addChild(mHeaderView_mc);
		}

		protected virtual BattleAreaHeaderView CreateHeaderView() {
			return new BattleAreaHeaderView(mArea);
		}

		protected void RemoveHeaderView() {
			if (mHeaderView_mc != null) {
				// Destroys the header before detaching it from its parent, then drops the
				// reference so a second RemoveViews call has no effect.
				mHeaderView_mc.Destroy();
				mHeaderView_mc.parent.removeChild(mHeaderView_mc);
				mHeaderView_mc = null;
			}
		}

		protected bool ValidateInSession() {
			var inSessionNow = BattleAreaHelper.IsInSessionNow(mArea);
			if (!inSessionNow) {
				AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, mArea.Name, null);
			}
			return inSessionNow;
		}

		/// <summary>
		/// Coroutine that starts the area's event BGM only when one is set, and finishes at once.
		/// </summary>
		protected IEnumerator PlayEventAudioIfRequired() {
			if (!string.IsNullOrEmpty(mArea.EventPageBgm)) {
				AudioUtils.PlayBGM(mArea.EventPageBgm);
			}

			yield break;
		}

		protected void PresentDescription(string descriptionUrl) {
			PresentModalWebViewController(CameraHelper.ModalLayer, Content.WEBVIEW, descriptionUrl, null);
		}
		
		/// <summary>
		/// デッキ選択画面へ遷移する。
		/// </summary>
		protected void PushSelectDeckViewController(BattleAreaModel area, BattleStageModel stage, ImmutableBonusListModel bonusList) {
			DisconnectPvP();

			bool isTowerBattle = (area is TowerAreaModel);
			// Tower areas use the tower deck set and skip helper selection.
			DeckType deckType = isTowerBattle ? DeckType.TOWER : DeckType.NORMAL;
			
			SelectBattleDeckViewController vc = new SelectBattleDeckViewController(this.NavigationController.ContentView, true, deckType, area);
			// デッキを決定した後
			vc.SelectDeckCallback = (deckList, deckNo) => {
			  
                // deckNo is one-based, so deck 1 is deckList[0].
                ICardDeck deck = deckList[deckNo - 1];
                // クエストバトルの場合は助っ人選択へ遷移する
				if (isTowerBattle) {
					ReadyToQuestBattle(area, stage, deck, null, bonusList);
				} else {
					PushSelectHelperViewController(area, stage, deck, bonusList);
				}
			};
			this.NavigationController.PushViewController(vc);
		}

		/// <summary>
		/// 助っ人選択画面へ遷移する。
		/// 呼び出し元は、(1) PushSelectDeckViewController から呼ばれる、(2) 途中再開から呼ばれる。
		/// </summary>
		protected void PushSelectHelperViewController(BattleAreaModel area, BattleStageModel stage, ICardDeck deck, ImmutableBonusListModel bonusList) {
			var vc = new SelectHelperViewController(this.NavigationController.ContentView, area, delegate(BattleHelperModel helper) {
				ReadyToQuestBattle(area, stage, deck, helper, bonusList);
			});
			this.NavigationController.PushViewController(vc);
		}

		protected void AddNavigationBarRightItemDescription(string descriptionUrl) {
			if (!HasNavigationBar) {
				return;
			}
			var btn = new NavigationBarRightItemDetail(() => {
				PresentDescription(descriptionUrl);
			});
			this.NavigationController.NavigationBar.SetRightItem(btn, 12f);
		}

		protected void CheckEntryRule(BattleStageModel battleStage, Action<bool> entryCallback) {
			bool noAlert = string.IsNullOrEmpty(battleStage.RecommendEntryRule.RecommendRankAlert);
			// Without alert text, the entry is accepted at once; otherwise the callback receives
			// whether the alert's positive button was chosen.
			if (noAlert) {
				entryCallback(true);
				return;
			}
	
			#region recommend entry rank/currency
			AlertsFactory.CreateRecommendEntryRank(CameraHelper.AlertLayer, battleStage.RecommendEntryRule.RecommendRankAlert, (Alert, index) => {
				entryCallback(Alert.IsSelectPositive);
			});
			#endregion
		}

		private void ReadyToQuestBattle(BattleAreaModel area, BattleStageModel stage, ICardDeck deck, BattleHelperModel helper, ImmutableBonusListModel bonusList) {

			// A null deck skips the deck-detail request and builds the battle directly.
			bool isTowerBattle = (deck == null);
			if (isTowerBattle) {
				MoveToCpuBattle(area, stage, deck, helper, bonusList);
				return;
			}

			// The scene stays locked while the request runs; the error path unlocks it before
			// showing the API error alert.
			MainScene.Instance.Lock(true);
			BattleDeckAPI api = new BattleDeckAPI(UserManager.Instance.Session);
			api.RegisterCallback((sender, deckDetail) => {
				MoveToCpuBattle(area, stage, deckDetail, helper, bonusList);
			}, (sender, apiError) => {
				MainScene.Instance.Unlock();
				AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
			});
			
			// The deck type sent with the deck number follows the area type, as in
			// PushSelectDeckViewController.
			DeckType deckType = ((area is TowerAreaModel) ? DeckType.TOWER : DeckType.NORMAL);
			api.Send(deck.No, deckType);
		}


		private void MoveToCpuBattle(BattleAreaModel area, BattleStageModel stage, ICardDeck deck, BattleHelperModel helper, ImmutableBonusListModel bonusList) {
			// A null bonus list is passed to the battle model as a null list.
			var model = ImmutableBattleModel.Create(area, stage, deck, helper, bonusList != null? bonusList.List : null);
			BattleNavigationHelper.MoveToCpuBattle(model);
		}


		private void RemoveNavigationBarRightItem() {
			if (!HasNavigationBar) {
				return;
			}
			// Passing null with the same 12 offset used when the button was set clears the
			// description button.
			this.NavigationController.NavigationBar.SetRightItem(null, 12f);
		}
	}
}
