/*
 * Shows one card's details on a single view shared by all instances and drives the actions offered
 * from it. On appear, the stage is locked while the SWF bundles load and the subclass's
 * RetrieveDetail coroutine fills in the card and flavor text. The last step unlocks the stage,
 * attaches and fills the shared view, and registers the hardware back key as a one-shot handler.
 * Tapping a skill swaps the displayed card for the summoned card and rebuilds the screen, keeping
 * the previous card in mSummonerCard so that closing returns to it. Menu actions record a
 * destination content and card, then force the close callback so its owner can navigate.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Common.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Services;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary>
    /// Kind of detail screen; the content menu is only offered for POSSESSION (see
    /// ContentMenuEnabled).
    /// </summary>
    public enum CardDetailType
    {
        POSSESSION,
        OTHERS,
        REFERENCE
    }

    /// <summary>
    /// Subclasses set mCardDetailType in their constructors and supply RetrieveDetail, which runs
    /// after bundle loading and before the view is filled.
    /// </summary>
    public abstract class CardDetailViewController : AppViewController, IHardKeyBackable
    {
        protected CardDetailType mCardDetailType;
        protected MutableCardModel mDisplayCard;
        /// <summary>
        /// Card as it was before a power-up; when set, and no summoned card is shown, ShowDetail
        /// passes it to the footer's Progress.
        /// </summary>
        protected ImmutableCardModel mPowerUpBeforeCard;
        protected CardSpecialInfo mSpecialInfo;
        /// <summary>
        /// When false, CheckCard does nothing and UpdateFooter may offset the menu icon.
        /// </summary>
        protected bool mEditable;
        /// <summary>
        /// Filled by the detail or document requests; non-empty text turns on the header's
        /// flavor-text icon.
        /// </summary>
        protected string mFlavorText;
        /// <summary>
        /// Called at most once, because CallCloseCallback sets it to null after invoking it.
        /// </summary>
        protected Action<CardDetailViewController> mCloseCallback;
        /// <summary>
        /// Stays null unless SetDeckValidator is called, and while null the content menu is
        /// disabled.
        /// </summary>
        DeckValidator mDeckValidator;
        /// <summary>
        /// Source returned by the last PlayVoice start; PlayVoice checks it to decide whether to
        /// start or stop.
        /// </summary>
        AudioSource mVoiceAudioSource;
        /// <summary>
        /// Card whose skill was tapped to reach the summoned-card display; null while the original
        /// card is shown.
        /// </summary>
        MutableCardModel mSummonerCard;
        /// <summary>
        /// When true, removing the view resets the shared static view for reuse rather than
        /// destroying it.
        /// </summary>
        static readonly bool ENABLED_CACHE = true;
        /// <summary>
        /// Static, so one view is shared by every controller instance; Create builds it lazily and
        /// ClearCache destroys it.
        /// </summary>
        protected static CardDetailView mDetailView_mc;
        /// <summary>
        /// Subclass coroutine run during appear, between bundle loading and view creation, to fetch
        /// the card data and flavor text.
        /// </summary>
        protected abstract IEnumerator RetrieveDetail();
        
        /// <summary>
        /// Set just before a forced close from the menu so the close callback's owner can read
        /// where to go next; reset to UNKNOWN on Destroy.
        /// </summary>
        public Content WantsNavigateContentWhenClosed { get; private set; }
        public ImmutableCardModel WantsNavigateCardWhenClosed { get; private set; }
        /// <summary>
        /// Card sold from this screen, set once the sale succeeds.
        /// </summary>
        public ImmutableCardModel SaledCard { get; private set; }

        protected bool IsSummonedCardDisplay
        {
            get { return mSummonerCard != null; }
        }

        /// <summary>
        /// True only when a pre-power-up card was given and the summoned card is not on screen.
        /// </summary>
        bool PowerUpProgressRequired
        {
            get
            {
                if (IsSummonedCardDisplay) return false;
                return mPowerUpBeforeCard != null;
            }
        }

        bool LockedStage
        {
            get
            {
                if (mContainer_mc == null) return false;
                return ApplicationUtils.LockedStage(mContainer_mc.stage);
            }
        }

        /// <summary>
        /// The summoner while a summoned card is shown, otherwise the displayed card; every
        /// validator and menu action works on this card.
        /// </summary>
        ImmutableCardModel OriginalCard
        {
            get { return mSummonerCard ?? mDisplayCard; }
        }

        /// <summary>
        /// All three must hold: no summoned card on screen, POSSESSION type, and a deck validator
        /// set.
        /// </summary>
        bool ContentMenuEnabled
        {
            get
            {
                if (mSummonerCard != null) return false;
                if (mCardDetailType != CardDetailType.POSSESSION) return false;
                return mDeckValidator != null;
            }
        }

        bool CanJumpToSaleContent
        {
            get
            {
                if (!ContentMenuEnabled) return false;
                // Enabled only if the sale check, given the card, an empty card list and the deck
                // validator, reports OK.
                return SaleValidator.GetDisableReason(OriginalCard, new System.Collections.Generic.List<ImmutableCardModel>(),
                           mDeckValidator) == CardDisableReason.OK;
            }
        }

        bool CanJumpToPowerUpContent
        {
            get
            {
                if (!ContentMenuEnabled) return false;
                return PowerUpValidator.GetPowerUpDisableReason(OriginalCard) == CardDisableReason.OK;
            }
        }

        bool CanJumpToEvolutionContent
        {
            get
            {
                if (!ContentMenuEnabled) return false;
                // Evolution availability is judged against the current API clock time.
                return EvolutionValidator.ExistEvolutionCard(OriginalCard, APIClock.Instance.Now);
            }
        }

        bool CanJumpToEventNotificationContent
        {
            get
            {
                if (!ContentMenuEnabled) return false;
                return OriginalCard.IsNotificationTarget;
            }
        }
        
        /// <summary>
        /// card may be null here; the reference subclass passes null and loads the card in
        /// RetrieveDetail.
        /// </summary>
        public CardDetailViewController(DisplayObjectContainer container, MutableCardModel card, CardSpecialInfo specialInfo, Action<CardDetailViewController> closeCallback) : base(container)
        {
            mCloseCallback = closeCallback;
            mDisplayCard = card;
            mSpecialInfo = specialInfo;
        }

        /// <summary>
        /// Destroys the shared view so the next Create builds a fresh one.
        /// </summary>
        public static void ClearCache()
        {
            if (mDetailView_mc != null)
            {
                mDetailView_mc.Destroy();
                mDetailView_mc = null;
            }
        }

        public static void Create()
        {
            if (mDetailView_mc == null)
            {
                mDetailView_mc = new CardDetailView();
            }
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        /// <summary>
        /// Detaches the shared view; with caching on it is also reset for the next appear.
        /// </summary>
        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
            RemoveCardDetailView();
        }

        /// <summary>
        /// Does nothing once mContainer_mc is null. The back key is unregistered first so no close
        /// can be triggered mid-teardown, and the voice is stopped and its bank unloaded before
        /// mDisplayCard is cleared, because DisposeVoiceBundle reads the card's voice.
        /// </summary>
        public override void Destroy()
        {
            if (mContainer_mc == null) return;
            HardKeyInputService.Instance.UnregisterOneShot(this);
            StopVoice();
            DisposeVoiceBundle();
            RemoveFirstGachaView();
            RemoveCardDetailView();
            mDisplayCard = null;
            mSpecialInfo = null;
            mDeckValidator = null;
            WantsNavigateContentWhenClosed = Content.UNKNOWN;
            WantsNavigateCardWhenClosed = null;
            
            base.Destroy();
        }

        /// <summary>
        /// Must be set before the view is filled, since UpdateFooter reads it to enable the menu
        /// and its buttons.
        /// </summary>
        public void SetDeckValidator(DeckValidator validator)
        {
            mDeckValidator = validator;
        }

        #region Interface
        public void OnTapHardKeyBackButton()
        {
            // Goes through the non-forced close path, so a back press may only close an open menu
            // or flavor-text panel.
            CallCloseCallback();
        }
        #endregion

        private void StartAppearTask()
        {
            // The stage stays locked through bundle and data loading; only the final step unlocks
            // it, so input is blocked until the view exists. The back key is registered last, once
            // there is something to close.
            LockStage();
            RunAppearTask(new IEnumerator[] {
                LoadSwfBundles(LinkageSWF.CARD_DETAIL, LinkageSWF.CARD_DETAIL_BG, LinkageSWF.COMMON_SKILL_ICON),
                RetrieveDetail(),
                Routine.Func(() => {
                    UnlockStage();
                    AddCardDetailView();
                    HardKeyInputService.Instance.RegisterOneShot(this);
                })
            });
        }

        private void AddCardDetailView()
        {
            // Create does nothing when the cached view already exists.
            Create();
            mView_mc.addChild(mDetailView_mc);
            ShowDetail();
            CheckCard();
        }

        /// <summary>
        /// Toggle: starts the card's main voice if nothing is playing, otherwise stops the current
        /// one.
        /// </summary>
        private void PlayVoice()
        {
            if (mDisplayCard == null) return;
            if (mVoiceAudioSource == null || !mVoiceAudioSource.isPlaying)
            {
                mVoiceAudioSource = AudioUtils.PlayMainVoice(mDisplayCard.CharacterVoice);
            }
            else
            {
                StopVoice();
            }
        }

        private void StopVoice()
        {
            if (mVoiceAudioSource != null)
            {
                mVoiceAudioSource.Stop();
                mVoiceAudioSource = null;
            }
        }

        private void DisposeVoiceBundle()
        {
            if (mDisplayCard != null)
            {
                AudioUtils.UnloadMainVoiceBank(mDisplayCard.CharacterVoice);
            }
        }
        
        private void RemoveCardDetailView()
        {
            // Does nothing if either the shared view or this controller's view is missing.
            if (mDetailView_mc == null || mView_mc == null) return;
            mView_mc.removeChild(mDetailView_mc);
            if (ENABLED_CACHE)
            {
                mDetailView_mc.Reset();
            }
            else
            {
                mDetailView_mc.Destroy();
                mDetailView_mc = null;
            }
        }

        /// <summary>
        /// Started from the view's last Show callback. Only cards with a rich voice load the voice
        /// bank; on success the voice plays once, then the actor button material is loaded and
        /// given to the footer's voice button. The null checks after each yield cover Destroy
        /// clearing mDisplayCard or ClearCache clearing the shared view while waiting.
        /// </summary>
        IEnumerator LoadVoiceIfRequired()
        {
            if (mDisplayCard == null || !mDisplayCard.HasRichVoice) yield break;
            AudioLoadBankOperation voiceReq = AudioUtils.LoadMainVoiceBank(mDisplayCard.CharacterVoice);
            yield return voiceReq;
            
            if (voiceReq.error != null) yield break;
            PlayVoice();
            
            if (mDisplayCard == null) yield break;
            LoadMaterialOperation actorBtnReq = AssetBundleUtils.LoadCharaActorButtonMaterial(mDisplayCard.AssetId);
            yield return actorBtnReq;
            
            if (mDetailView_mc == null) yield break;
            Material mat = actorBtnReq.GetMaterial();
            if (mat != null)
            {
                mDetailView_mc.Footer.UpdateVoiceButton(mat);
            }
        }

        private void ShowDetail()
        {
            // The callbacks passed, in order, toggle protection, close or return to the summoner,
            // do nothing, play the voice, and finally start voice loading and the first-play gacha
            // overlay.
            mDetailView_mc.Show(mCardDetailType, mDisplayCard, mSpecialInfo, mEditable, IsSummonedCardDisplay, delegate {
                SwitchCardProtect();
            }, delegate {
                // While a summoned card is shown this action goes back to the summoner instead of
                // closing.
                if (mSummonerCard == null) {
                    CallCloseCallback();
                } else {
                    BackToSummonerDetail();
                }
            }, delegate {
            }, delegate {
                PlayVoice();
            }, delegate {
                UnityUtils.StartCoroutine(LoadVoiceIfRequired());
                AddFirstGachaView();
            });
            
            if (PowerUpProgressRequired)
            {
                mDetailView_mc.Footer.Progress(mPowerUpBeforeCard);
            }
            
            UpdateHeader();
            UpdateFooter();
        }

        void UpdateHeader()
        {
            // The flavor-text callback is only assigned when there is text, and the icon's
            // visibility follows the same test.
            bool enabled = !string.IsNullOrEmpty(mFlavorText);
            if (enabled)
            {
                mDetailView_mc.Header.FlavorTextCallback = () =>
                {
                    mDetailView_mc.Footer.ShowFlavorTextView(mFlavorText);
                };
            }
            mDetailView_mc.Header.SetVisibleFlavorTextIcon(enabled);
            mDetailView_mc.Header.UpdateRightIconPosition();
        }

        void UpdateFooter()
        {
            // Also called after a protect toggle so every button reflects the updated card.
            mDetailView_mc.Footer.SetVisibleMenuIcon(ContentMenuEnabled);
            mDetailView_mc.Footer.SetEnablePowerupButton(CanJumpToPowerUpContent);
            mDetailView_mc.Footer.SetEnableEvolutionButton(CanJumpToEvolutionContent);
            mDetailView_mc.Footer.SetEnableSaleButton(CanJumpToSaleContent);
            mDetailView_mc.Footer.SetEnableNotificationButton(CanJumpToEventNotificationContent);
            mDetailView_mc.Footer.SkillTapCallback = ShowSummonCardDetail;
            mDetailView_mc.Footer.MenuCallBack = () =>
                {
                    mDetailView_mc.Footer.ShowMenuView(OnPowerUpSelected, OnEvolutionSelected, OnSaleSelected, OnEventNotificationSelected);
                };
            // The menu icon is offset only on a non-editable screen that still shows the menu.
            bool offset = !mEditable && ContentMenuEnabled;
            mDetailView_mc.Footer.UpdateMenuIconPosition(offset);
        }
        
        /// <summary>
        /// Keeps the current card as summoner, shows a mutable copy of the summoned card, and
        /// rebuilds the screen through Disappear and Appear, which re-runs RetrieveDetail with
        /// IsSummonedCardDisplay true. The cast requires the skill's card to be an
        /// ImmutableCardModel.
        /// </summary>
        void ShowSummonCardDetail(ICard summonCard)
        {
            mSummonerCard = mDisplayCard;
            mDisplayCard = new MutableCardModel((ImmutableCardModel)summonCard);
            Disappear(false);
            Appear(true);
        }

        /// <summary>
        /// Only for editable screens showing a new card: the check request is sent without waiting
        /// for its result, and the flag is set to UNKNOWN locally right away before the protect
        /// display is refreshed.
        /// </summary>
        void CheckCard()
        {
            if (!mEditable) return;
            if (!mDisplayCard.IsNew) return;
            CardBoxCheckAPI api = new CardBoxCheckAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, string uqid) {
            }, delegate (AppAPI sender, APIError apiError) {
            });
            api.Send(mDisplayCard.UqId);
            mDisplayCard.Flag = CardFlag.UNKNOWN;
            mDetailView_mc.Footer.UpdateProtect();
        }

        /// <summary>
        /// Locks the stage and asks the server for the opposite of the current IsProtect. On
        /// success the returned state becomes the card's flag, the stage is unlocked, the footer
        /// refreshed and the user's card copy updated; on error the stage is unlocked, an alert is
        /// shown and the flag is left unchanged.
        /// </summary>
        private void SwitchCardProtect()
        {
            CardBoxProtectAPI api = new CardBoxProtectAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, string uqid, bool isProtected) {
                mDisplayCard.Flag = isProtected ? CardFlag.PROTECTED : CardFlag.NONE;
                UnlockStage();
                mDetailView_mc.Footer.UpdateProtect();
                UserManager.Instance.UpdateCardIfRequired(mDisplayCard);
                UpdateFooter();
            }, delegate (AppAPI sender, APIError apiError) {
                UnlockStage();
                AlertsFactory.CreateAPIError(mContainer_mc, apiError, null, "關閉");
            });
            LockStage();
            api.Send(mDisplayCard.UqId, mDisplayCard.IsProtect ? false : true);
        }

        void BackToSummonerDetail()
        {
            // Restores the summoner as the displayed card and resets the shared view before
            // rebuilding the screen.
            mDisplayCard = mSummonerCard;
            mSummonerCard = null;
            mDetailView_mc.Reset();
            Disappear(false);
            Appear(true);
        }

        /// <summary>
        /// While the stage is locked nothing closes and the back key is re-armed, since its
        /// registration is one-shot. Unless forced, an open menu or flavor-text panel is closed
        /// first, again re-arming the key. Otherwise the callback runs and is cleared so it fires
        /// at most once.
        /// </summary>
        private void CallCloseCallback(bool isForceClose=false)
        {
            if (LockedStage)
            {
                HardKeyInputService.Instance.RegisterOneShot(this);
                return;
            }

            if (!isForceClose)
            {
                if (mDetailView_mc != null && mDetailView_mc.Footer.IsMenuViewVisible)
                {
                    HardKeyInputService.Instance.RegisterOneShot(this);
                    mDetailView_mc.Footer.CloseMenuView();
                    return;
                }

                if (mDetailView_mc != null && mDetailView_mc.Footer.IsFlavorTextViewVisible)
                {
                    HardKeyInputService.Instance.RegisterOneShot(this);
                    mDetailView_mc.Footer.CloseFlavorTextView();
                    return;
                }
            }
            
            if (mCloseCallback != null)
            {
                mCloseCallback(this);
            }
            mCloseCallback = null;
        }

        /// <summary>
        /// First-play gacha overlay; non-null only while it is on screen.
        /// </summary>
        FirstPlayGachaView mFirstGacha_mc;
        
        /// <summary>
        /// Shown only while FirstPlayHelper reports that a username must be registered; the overlay
        /// removes itself through its own close callback.
        /// </summary>
        private void AddFirstGachaView()
        {
            if (mContainer_mc == null) return;
            if (FirstPlayHelper.RequiredRegisterUsername)
            {
                mFirstGacha_mc = new FirstPlayGachaView(delegate {
                    RemoveFirstGachaView();
                });
                mContainer_mc.addChild(mFirstGacha_mc);
            }
        }

        private void RemoveFirstGachaView()
        {
            if (mFirstGacha_mc != null)
            {
                mFirstGacha_mc.Destroy();
                mContainer_mc.removeChild(mFirstGacha_mc);
                mFirstGacha_mc = null;
            }
        }

        /// <summary>
        /// Both stage helpers do nothing once the container is gone.
        /// </summary>
        private void LockStage()
        {
            if (mContainer_mc == null) return;
            ApplicationUtils.LockStage(mContainer_mc.stage);
        }

        private void UnlockStage()
        {
            if (mContainer_mc == null) return;
            ApplicationUtils.UnlockStage(mContainer_mc.stage);
        }

        void OnSaleSelected()
        {
            // The alert helper decides whether the card may be sold; only a true result moves on
            // to the sale confirmation.
            SaleValidator.ShowDisableSaleCheckAlertIfRequired(mContainer_mc.stage, OriginalCard,
                                                              new System.Collections.Generic.List
                                                                  <ImmutableCardModel>(), mDeckValidator, true,
                                                              delegate(bool result){
                if (result)
                {
                    ConfirmThenSale(OriginalCard);
                }
            });
        }

        void OnPowerUpSelected()
        {
            // On a true result, records the card and the power-up top as the destination and
            // force-closes, skipping the menu and flavor-text checks in CallCloseCallback.
            PowerUpValidator.ShowDisablePowerUpCheckAlertIfRequired(mContainer_mc.stage, OriginalCard,
                                                                    delegate(bool result){
                if (result)
                {
                    WantsNavigateCardWhenClosed = OriginalCard;
                    WantsNavigateContentWhenClosed = Content.CARD_BOX_POWER_UP_TOP;
                    CallCloseCallback(isForceClose:true);
                }
            });
        }

        void OnEvolutionSelected()
        {
            // Same pattern as power-up, with the evolution top as destination and the check made
            // at the current API clock time.
            EvolutionValidator.ShowEvolveCardCheckAlertIfRequired(mContainer_mc.stage, OriginalCard, APIClock.Instance.Now, delegate(bool result){
                if (result)
                {
                    WantsNavigateCardWhenClosed = OriginalCard;
                    WantsNavigateContentWhenClosed = Content.CARD_BOX_EVOLUTION_TOP;
                    CallCloseCallback(isForceClose:true);
                }
            });
        }

        void OnEventNotificationSelected()
        {
            // No validation step: goes straight to the event notification detail for this card.
            WantsNavigateCardWhenClosed = OriginalCard;
            WantsNavigateContentWhenClosed = Content.CARD_BOX_EVENT_NOTIFICATION_DETAIL;
            CallCloseCallback(isForceClose:true);
        }

        void ConfirmThenSale(ImmutableCardModel card)
        {
            // On a successful sale the card is stored in SaledCard and removed from the deck
            // validator by UqId; the second callback force-closes the screen.
            CardSaleDelegate delegateInstance = new CardSaleDelegate();
            delegateInstance.ComfirmSaleCard(card, delegate(ImmutableDistRewardsModel result) {
                SaledCard = card;
                mDeckValidator.RemoveCardByUqId(SaledCard.UqId);
            }, delegate {
                CallCloseCallback(isForceClose:true);
            }, delegate(APIError apiError) {
            });
        }

        protected void ShowAPIErrorAlert(APIError apiError)
        {
            // Unlocks first so the alert can be used; dismissing it closes the screen through the
            // non-forced close path.
            UnlockStage();
            AlertsFactory.CreateAPIError(mContainer_mc, apiError, delegate (IAlert alert, int index) {
                CallCloseCallback();
            }, "關閉");
        }

        /// <summary>
        /// Yields one frame at a time until the success callback stores the document in mFlavorText
        /// and clears waiting; on error the API error alert is shown.
        /// </summary>
        protected IEnumerator RetriveCardBoxReferenceDoc(string cardId)
        {
            bool waiting = true;
            CardBoxReferenceDocAPI api = new CardBoxReferenceDocAPI();
            api.RegisterCallback(delegate (AppAPI sender, string doc) {
                mFlavorText = doc;
                waiting = false;
            }, delegate (AppAPI sender, APIError apiError) {
                ShowAPIErrorAlert(apiError);
            });
            api.Send(cardId);
            while (waiting) yield return null;
        }

        /// <summary>
        /// Sends the current mDisplayCard and replaces it with the card from the response, along
        /// with its document text; after the wait that card is passed to SilverBulletRegistry in a
        /// one-item list.
        /// </summary>
        protected IEnumerator RetrieveCardBoxDetail()
        {
            bool waiting = true;
            CardBoxDetailAPI api = new CardBoxDetailAPI(UserManager.Instance.Session);
            api.RegisterCallback(delegate (AppAPI sender, CardDetailModel cardDetail) {
                mDisplayCard = cardDetail.Card;
                mFlavorText = cardDetail.Document;
                waiting = false;
            }, delegate (AppAPI sender, APIError apiError) {
                ShowAPIErrorAlert(apiError);
            });
            api.Send(mDisplayCard);
            while (waiting) yield return null;
            SilverBulletRegistry.InjectSilverBullet(new System.Collections.Generic.List<Common.Interfaces.ICard>(new [] {mDisplayCard}));
        }
    }
}
