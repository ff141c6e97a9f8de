/*
 * Builds and drives the lower detail panel for one card. The constructor fetches named clips from
 * the asset and wraps them in child views. SetCard then pushes a card model into the level, HP,
 * ATK, cost, deck-limit, protect and skill-tap pieces. UpdateDisplay, ChangeMaxDisplayMode and
 * Progress refresh that state later and read the stored card, so SetCard has to run first. The
 * flavor-text and menu overlays are toggles that close each other and are moved to the top of the
 * stack each time they open. Taps on protect, voice, menu and skill areas go back to the owner
 * through constructor callbacks and public fields.
 */
using System;
using pumpkin.display;
using UnityEngine;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Main.Controllers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views {
	/// <summary>
	/// mAsset_mc is the root clip. Most parts are parented to plate_mc, while the overlays, the
	/// buttons and the max balloon sit directly under the root.
	/// </summary>
	public class CardDetailViewFooter : AppDisplayObjectContainer {

		public const float PSD_HEIGHT = 1080 - (201 + 172); // 707

        /// <summary>
        /// Menu icon x used when not right-aligned; UpdateMenuIconPosition switches between this
        /// and 890.
        /// </summary>
        private const float MENU_BUTTON_DEFAULT_POS_X = 780f;

		/// <summary>
		/// Supplied by the constructor and run by the protect and voice button taps.
		/// </summary>
		Action mProtectCallback;
		Action mVoiceCallback;

		MovieClip mPlate_mc;
		MovieClip mProtect_btn;
		MovieClip mBase_mc;
		MovieClip mMenu_btn;
		MovieClip mMaxBalloon_mc;


		CardThumbnail mCardThumb_mc;
		CardDetailViewSkill mSkill_1_mc;
		CardDetailViewSkill mSkill_2_mc;
		DisplayObjectContainer mSkill_1_Tap_mc;
		DisplayObjectContainer mSkill_2_Tap_mc;

        CardDetailViewLevelProgress mLevelProgress_mc;
		CardDetailViewLevel mLevel_mc;
        CardDetailViewPowerUpDisplay mPowerUpDisplay_mc;
        CardDetailViewFlavorText mFlavorView_mc;
        CardDetailViewMenu mMenuView_mc;
        UIButton mProtectButton;
        UIButton mVoiceButton;
        UIButton mMenuButton;

        CardDetailViewHP mHP_mc;
		CardDetailViewATK mATK_mc;

		BitmapFontDisplay mCost_mc;
		BitmapFontDisplay mDeckLimit_mc;

		MovieClip mVoice_btn;

		/// <summary>
		/// Set only by SetCard. UpdateSkills returns early while it is null, but the other update
		/// methods read its members directly.
		/// </summary>
		ImmutableCardModel mCard;
		CardSpecialInfo mSpecialInfo;

        /// <summary>
        /// One-shot: SelectSkillTapArea clears it after the first call, so the owner must assign it
        /// again before another tap is handled.
        /// </summary>
        public Action<ICard> SkillTapCallback;
        public Action MenuCallBack;

		/// <summary>
		/// Wrappers around the most recently built skill tap areas; UpdateSkillButton replaces
		/// them.
		/// </summary>
		UIButton mSkill_btn;
		UIButton mCombo_btn;

		/// <summary>
		/// Together these decide protect-button visibility: it shows only when the card is editable
		/// and not a summoned card.
		/// </summary>
		bool mEditable;
		bool mSummoned;

		/// <summary>
		/// Resting y of the max balloon, read once at construction. The show animation is always
		/// measured from it, even after an interrupted tween.
		/// </summary>
		float mMaxBalloonY;

		/// <summary>
		/// Children are built before Layout runs.
		/// </summary>
		public CardDetailViewFooter(MovieClip asset, Action protectCallback, Action voiceCallback) : base(asset) {
			mProtectCallback = protectCallback;
			mVoiceCallback = voiceCallback;
			AddChildren();
			Layout();
		}

        /// <summary>
        /// Reports false rather than throwing when the menu view has not been created or has been
        /// removed.
        /// </summary>
        public bool IsMenuViewVisible {
            get {
                if (mMenuView_mc == null) {
                    return false;
                }
                return mMenuView_mc.IsVisible;
            }
        }

        public bool IsFlavorTextViewVisible {
            get {
                if (mFlavorView_mc == null) {
                    return false;
                }
                return mFlavorView_mc.IsVisible;
            }
        }

        /// <summary>
        /// Tears down the child views, then clears MenuCallBack so a late menu tap does nothing,
        /// and calls the base Destroy last.
        /// </summary>
        public override void Destroy() {
            mLevel_mc.Destroy();
            mLevelProgress_mc.Destroy();
            mMenuButton.Destroy();
            RemoveSkills();
            RemovePowerUpDisplay();
            RemoveCardThumb();
            RemoveFlavorView();
            RemoveMenuView();
            RemoveCost();
            mHP_mc.Destroy();
            mATK_mc.Destroy();
            MenuCallBack = null;
            base.Destroy();
        }

        /// <summary>
        /// Blanks the panel: the thumbnail is updated with a null card, both overlays close and the
        /// balloon hides. mCard and the stat views keep their last values.
        /// </summary>
        public void Reset() {
            mPowerUpDisplay_mc.Reset();
            mSkill_1_mc.Reset();
            mSkill_2_mc.Reset();
            mCardThumb_mc.Update(null, CardSort.GETTIME, 0);
            CloseFlavorTextView();
            CloseMenuView();
            SetMaxBalloonVisibility(false);
        }

        /// <summary>
        /// Stores the card and flags, then refreshes the stat views. The thumbnail stays hidden and
        /// the skill texts stay unchanged until UpdateDisplay runs. The voice button is hidden and
        /// cleared until UpdateVoiceButton supplies a material.
        /// </summary>
        public virtual void SetCard(ImmutableCardModel card, CardSpecialInfo specialInfo, bool editable, bool isSummonedCard, bool isMaxModeDisplay) {
			mCard = card;
			mSpecialInfo = specialInfo;
			mEditable = editable;
			mSummoned = isSummonedCard;

            mPowerUpDisplay_mc.Reset();
			mBase_mc.gotoAndStop((int)mCard.Tribe);
			mLevel_mc.UpdateCard(mCard, isMaxModeDisplay);
            mLevelProgress_mc.UpdateCard(mCard, isMaxModeDisplay);
			mCardThumb_mc.visible = false;
			mDeckLimit_mc.String = mCard.DeckLimitCount.ToString();
			UpdateProtect();
			UpdateSkillButton(isMaxModeDisplay);
			mVoice_btn.visible = false;
			mVoice_btn.graphics.clear();
            // 属性の文字色／コスト増減による表記
            SetCostText();

            mHP_mc.UpdateCard(mCard, mSpecialInfo, isMaxModeDisplay);
            mATK_mc.UpdateCard(mCard, mSpecialInfo, isMaxModeDisplay);
		}

        /// <summary>
        /// Fills in what SetCard leaves out: the skill texts and the now visible thumbnail.
        /// </summary>
        public void UpdateDisplay(bool isMaxDisplay) {
            UpdateSkills(isMaxDisplay);
            UpdateCardThumbnail();
        }

        /// <summary>
        /// Recomputes every stat view for the same mCard in the chosen mode. The power-up display
        /// is hidden in max mode, and entering max mode also closes any open overlay.
        /// </summary>
        public void ChangeMaxDisplayMode(bool isMaxDisplay) {
            if (mPowerUpDisplay_mc != null) {
                mPowerUpDisplay_mc.visible = !isMaxDisplay;
            }
            mLevelProgress_mc.UpdateCard(mCard, isMaxDisplay);
            mLevel_mc.UpdateCard(mCard, isMaxDisplay);
            mHP_mc.UpdateCard(mCard, mSpecialInfo, isMaxDisplay);
            mATK_mc.UpdateCard(mCard, mSpecialInfo, isMaxDisplay);
            UpdateSkills(isMaxDisplay);
            UpdateSkillButton(isMaxDisplay);
            SetMaxBalloonVisibility(isMaxDisplay);

            if (isMaxDisplay) {
                CloseFlavorTextView();
                CloseMenuView();
            }
        }

        /// <summary>
        /// Animates from beforeCard to the card already set by SetCard. A null beforeCard skips the
        /// animation.
        /// </summary>
        public void Progress(ImmutableCardModel beforeCard) {	
			if(beforeCard==null){     
				return;
			}
        
            mLevelProgress_mc.Progress(beforeCard);
            mPowerUpDisplay_mc.Progress(mCard, beforeCard);
		}

        /// <summary>
        /// Frame 2 shows the protected state, frame 1 the unprotected one.
        /// </summary>
        public void UpdateProtect() {
			mProtect_btn.gotoAndStop(mCard.IsProtect ? 2 : 1);
			mProtect_btn.visible = mEditable && !mSummoned;
		}

        /// <summary>
        /// Draws the material onto the voice clip, then makes the button visible.
        /// </summary>
        public void UpdateVoiceButton(Material mat) {
            UniSWFUtils.DrawMaterial(mat, mVoice_btn);
            mVoice_btn.visible = true;
        }

        /// <summary>
        /// Also toggles mouseEnabled, so a hidden icon cannot take taps.
        /// </summary>
        public void SetVisibleMenuIcon(bool isActive) {
            mMenu_btn.visible = isActive;
            mMenu_btn.mouseEnabled= isActive;
        }

		/// <summary>
		/// Acts as a toggle. The menu closes first so only one overlay is open. If the flavor view
		/// is already showing, this call closes it instead of showing the new text. In both cases
		/// the view is moved to the front.
		/// </summary>
		public void ShowFlavorTextView(string text) {
            if (IsMenuViewVisible) {
                CloseMenuView();
            }
            if (IsFlavorTextViewVisible) {
                CloseFlavorTextView();
            } else {
                mFlavorView_mc.Show(text);
            }
            BringFlavorViewInFront();
        }

        public void CloseFlavorTextView() {
            mFlavorView_mc.Hide();
        }

        /// <summary>
        /// Same toggle pattern as the flavor view. The four callbacks are passed in again each time
        /// the menu opens.
        /// </summary>
        public void ShowMenuView(Action powerUpCallback, Action evolutionCallback, Action saleCallback, Action eventNotificationCallback) {
            if (IsFlavorTextViewVisible) {
                CloseFlavorTextView();
            }
            if (IsMenuViewVisible) {
                CloseMenuView();
            } else {
                mMenuView_mc.Show(powerUpCallback, evolutionCallback, saleCallback, eventNotificationCallback);
            }
            BringMenuViewInFront();
        }

        public void CloseMenuView() {
            mMenuView_mc.Hide();
        }

        public void SetEnablePowerupButton(bool isEnabled) {
            mMenuView_mc.SetEnablePowerupButton(isEnabled);
        }

        public void SetEnableEvolutionButton(bool isEnabled) {
            mMenuView_mc.SetEnableEvolutionButton(isEnabled);
        }

        public void SetEnableSaleButton(bool isEnabled) {
            mMenuView_mc.SetEnableSaleButton(isEnabled);
        }

        public void SetEnableNotificationButton(bool isEnabled) {
            mMenuView_mc.SetEnableNotificationButton(isEnabled);
        }

        /// <summary>
        /// Right alignment puts the icon at x 890 instead of 780.
        /// </summary>
        public void UpdateMenuIconPosition(bool isRightAlign) {
            if (isRightAlign) {
                mMenu_btn.x = 890f;
            } else {
                mMenu_btn.x = MENU_BUTTON_DEFAULT_POS_X;
            }
        }
			
		/// <summary>
		/// plate_mc must be fetched first, because most Add methods parent to it. addChild order
		/// sets the drawing order: the thumbnail goes in first so later parts draw above it, and
		/// the power-up display goes in after the skills.
		/// </summary>
		void AddChildren() {
			mPlate_mc = AsMovieClip(mAsset_mc, "plate_mc");
			mPlate_mc.mouseEnabled = false;
			mPlate_mc.stopAll();
			AddCardThumb();
			AddBase();
			AddTexts();
			AddLevel();
			AddNextLevelProgress();
			AddHP();
			AddATK();
			AddSkills();
            AddProtectButton();
			AddVoiceButton();
            AddMenuButton();
            AddPowerUpDisplay();
            AddFlavorView();
            AddMenuView();
            AddBalloon();
		}

        /// <summary>
        /// Created with no card, scaled to 1.04 and placed inside the plate. Mouse input is
        /// disabled on its asset so taps pass through to the layers underneath.
        /// </summary>
        void AddCardThumb() {
            mCardThumb_mc = CardThumbnail.Create(null, false, false);
			mPlate_mc.addChild(mCardThumb_mc);
			Scale(mCardThumb_mc, 1.04f);
			mCardThumb_mc.x = 58;
			mCardThumb_mc.y = 31;
            mCardThumb_mc.StatusHidden = true;
            ((MovieClip)mCardThumb_mc.Asset).mouseEnabled = false;
		}

        void RemoveCardThumb() {
            if (mCardThumb_mc != null) {
                mCardThumb_mc.Destroy();
                mPlate_mc.removeChild(mCardThumb_mc);
                mCardThumb_mc = null;
            }
        }

		void AddBase() {
			mBase_mc = AsMovieClip(mPlate_mc, "bases_mc");
			mBase_mc.stop();
		}
			
		/// <summary>
		/// Deck-limit number, right-aligned at (983, 188); SetCard fills in its value.
		/// </summary>
		void AddTexts() {
			mDeckLimit_mc = AddBitmapText(983, 188, NumberStyle.CREAM100, 48);

		}

        void AddLevel() {
            MovieClip asset = AsMovieClip(mPlate_mc, "level_mc");
            mLevel_mc = new CardDetailViewLevel(asset);
			mPlate_mc.addChild(mLevel_mc);
		}

        void AddNextLevelProgress() {
            MovieClip asset = AsMovieClip(mPlate_mc, "levelProgress_mc");
            mLevelProgress_mc = new CardDetailViewLevelProgress(asset);
            mPlate_mc.addChild(mLevelProgress_mc);
		}
			
		/// <summary>
		/// HP and ATK are built on fresh empty MovieClips rather than on named clips from the
		/// asset.
		/// </summary>
		void AddHP() {
            MovieClip asset = new MovieClip();
            mHP_mc = new CardDetailViewHP(asset);

            mHP_mc.x = 625;
            mHP_mc.y = 115;

			mPlate_mc.addChild(mHP_mc);
		}

		void AddATK() {
            MovieClip asset = new MovieClip();
            mATK_mc = new CardDetailViewATK(asset);

            mATK_mc.x = 987;
            mATK_mc.y = 115;

			mPlate_mc.addChild(mATK_mc);
		}
			
		/// <summary>
		/// The second skill view shares the first one's x; the two stack vertically at y 267 and y
		/// 485.
		/// </summary>
		void AddSkills() {
            mSkill_1_mc = new CardDetailViewSkill();
            mSkill_1_mc.x = 36;
            mSkill_1_mc.y = 267;
			mPlate_mc.addChild(mSkill_1_mc);

            mSkill_2_mc = new CardDetailViewSkill();
            mSkill_2_mc.x = mSkill_1_mc.x;
            mSkill_2_mc.y = 485;
			mPlate_mc.addChild(mSkill_2_mc);
		}

        void AddFlavorView() {
            MovieClip asset = AsMovieClip(mAsset_mc, "flavor_plate_mc");
            mFlavorView_mc = new CardDetailViewFlavorText(asset);
            mAsset_mc.addChild(mFlavorView_mc);
        }

        void RemoveFlavorView() {
            if (mFlavorView_mc != null) {
                mFlavorView_mc.Destroy();
                mPlate_mc.removeChild(mFlavorView_mc);
                mFlavorView_mc = null;
            }
        }

        void AddMenuView() {
            MovieClip asset = AsMovieClip(mAsset_mc, "menu_plate_mc");
            mMenuView_mc = new CardDetailViewMenu(asset);
            mAsset_mc.addChild(mMenuView_mc);
        }

        void RemoveMenuView() {
            if (mMenuView_mc != null) {
                mMenuView_mc.Destroy();
                mPlate_mc.removeChild(mMenuView_mc);
                mMenuView_mc = null;
            }
        }

        /// <summary>
        /// Rebuilds both tap areas for the current mode; called by SetCard and
        /// ChangeMaxDisplayMode.
        /// </summary>
        void UpdateSkillButton(bool isMaxDisplay) {
            AddPrimarySkillSummonButton(mAsset_mc, isMaxDisplay);
            AddComboSkillSummonButton(mAsset_mc, isMaxDisplay);
        }

        /// <summary>
        /// Removing and re-adding the view moves it to the end of the root's child list, so it
        /// draws above everything else there.
        /// </summary>
        void BringMenuViewInFront() {
            if (mMenuView_mc != null) {
                mAsset_mc.removeChild(mMenuView_mc);
                mAsset_mc.addChild(mMenuView_mc);
            }
        }

        void BringFlavorViewInFront() {
            if (mFlavorView_mc != null) {
                mAsset_mc.removeChild(mFlavorView_mc);
                mAsset_mc.addChild(mFlavorView_mc);
            }
        }

		/// <summary>
		/// The previous area is removed first so repeated calls do not stack hit areas. A new area
		/// is made only when the primary skill has a summon card in this mode.
		/// </summary>
		void AddPrimarySkillSummonButton(DisplayObjectContainer parent_mc, bool isMaxDisplay) {
			// remove last
			if (mSkill_1_Tap_mc != null) {
				parent_mc.removeChild(mSkill_1_Tap_mc);
				mSkill_1_Tap_mc = null;
			}
			// With isMaxDisplay true the MaxSummon card is used; otherwise Summon is used. The
			// lambda below captures the card chosen here, so a tap reports the card for the mode
			// at build time.
			ICard summon = isMaxDisplay ? mCard.Skill_Primary.MaxSummon : mCard.Skill_Primary.Summon;
			if (summon != null) {
				// create new
				mSkill_1_Tap_mc = CreateSkillTapArea(380);
				parent_mc.addChild(mSkill_1_Tap_mc);
                mSkill_btn = new UIButton(mSkill_1_Tap_mc, (sender) => SelectSkillTapArea(summon));
			}
		}

		/// <summary>
		/// Same as the primary version, but for the secondary skill, with the area at y 606 instead
		/// of 380.
		/// </summary>
		void AddComboSkillSummonButton(DisplayObjectContainer parent_mc, bool isMaxDisplay) {
			if (mSkill_2_Tap_mc != null) {
				parent_mc.removeChild(mSkill_2_Tap_mc);
				mSkill_2_Tap_mc = null;
			}
			ICard summon = isMaxDisplay ? mCard.Skill_Secondary.MaxSummon : mCard.Skill_Secondary.Summon;
			if (summon != null) {
				mSkill_2_Tap_mc = CreateSkillTapArea(606);
				parent_mc.addChild(mSkill_2_Tap_mc);
                mCombo_btn = new UIButton(mSkill_2_Tap_mc, (sender) => SelectSkillTapArea(summon));
			}
		}
			
		/// <summary>
		/// Invisible hit area: a black rectangle at alpha 0, stretched to 972 by 204 at x 20 and
		/// the given y.
		/// </summary>
		DisplayObjectContainer CreateSkillTapArea(float toY) {
			DisplayObjectContainer container_mc = new DisplayObjectContainer();
			MovieClip rect_mc = LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_ASSETS, "BlackRectangle");
			rect_mc.alpha = 0;
			container_mc.addChild(rect_mc);

			container_mc.x = 20;
			container_mc.y = toY;
			container_mc.width = 972f;
			container_mc.height = 204f;
			return container_mc;
		}

		/// <summary>
		/// Calls the owner's callback with the tapped skill's summon card, then clears the
		/// callback. A second tap does nothing until the callback is assigned again.
		/// </summary>
		void SelectSkillTapArea(ICard card) {
            if (SkillTapCallback != null) {
                SkillTapCallback(card);
                SkillTapCallback = null;
            }
		}

		/// <summary>
		/// Destroys both skill views and the tap-button wrappers.
		/// </summary>
		void RemoveSkills() {
			if (mSkill_1_mc != null) {
                mSkill_1_mc.Destroy();
                mSkill_2_mc.Destroy();
                mPlate_mc.removeChild(mSkill_1_mc);
                mPlate_mc.removeChild(mSkill_2_mc);
                mSkill_1_mc = null;
                mSkill_2_mc = null;
				mSkill_btn = null;
			}
			if (mSkill_btn != null) {
				mSkill_btn.Destroy();
			}
			if (mCombo_btn != null) {
				mCombo_btn.Destroy();
			}
		}

		/// <summary>
		/// Wraps protect_btn so a tap runs the constructor's protect callback.
		/// </summary>
		void AddProtectButton() {
			mProtect_btn = AsMovieClip(mAsset_mc, "protect_btn");
            mProtectButton = new UIButton(mProtect_btn, (sender) => mProtectCallback());
            mProtectButton.EnabledFrame = false;
		}

		void AddVoiceButton() {
			mVoice_btn = AsMovieClip(mAsset_mc, "voice_btn");
            mVoiceButton = new UIButton(mVoice_btn, (sender) => {
                if (mVoiceCallback != null) {
                    mVoiceCallback();
                }
            });
            mVoiceButton.SeClickEnabled = null;
            mVoiceButton.EnabledFrame = false;
		}

        void AddMenuButton() {
            mMenu_btn = AsMovieClip(mAsset_mc, "menu_btn");
            mMenuButton = new UIButton(mMenu_btn, (sender) => {
                    if (MenuCallBack != null) {
                        MenuCallBack();
                    }
                });
        }

        /// <summary>
        /// Removes any existing display first, so a second call replaces it instead of adding a
        /// duplicate.
        /// </summary>
        void AddPowerUpDisplay() {
            RemovePowerUpDisplay();
            mPowerUpDisplay_mc = new CardDetailViewPowerUpDisplay();
            mPlate_mc.addChild(mPowerUpDisplay_mc);
        }

        void RemovePowerUpDisplay() {
            if (mPowerUpDisplay_mc != null) {
                mPowerUpDisplay_mc.Destroy();
                mPlate_mc.removeChild(mPowerUpDisplay_mc);
                mPowerUpDisplay_mc = null;
            }
        }

        /// <summary>
        /// Creates a right-aligned number display from MAIN_NUMBERS, parented to the plate at the
        /// given position.
        /// </summary>
        BitmapFontDisplay AddBitmapText(float toX, float toY, NumberStyle style = NumberStyle.CREAM100, int size = 48) {
            var bitmapText = BitmapFontDisplay.Create(LinkageSWF.MAIN_NUMBERS, style, Align.RIGHT);
            bitmapText.Size = size;
            mPlate_mc.addChild(bitmapText);
            bitmapText.x = toX;
            bitmapText.y = toY;
            return bitmapText;
        }

		/// <summary>
		/// コストの数値を設定
		/// </summary>
		void SetCostText() {
			// A nonzero CostCut switches the cost to the red style. The display is rebuilt only
			// when the wanted style differs from the current one. For example, when CostCut goes
			// from 0 to nonzero, CREAM100 no longer matches RED100, so the old display is removed
			// and a new one is added at (528, 188). When the style matches, only the string is
			// updated.
			NumberStyle numberStyle = NumberStyle.CREAM100;
			if (mSpecialInfo != null && mSpecialInfo.CostCut != 0) {
				numberStyle = NumberStyle.RED100;
			}
			if (mCost_mc == null || numberStyle != mCost_mc.Style) {
				RemoveCost();
                mCost_mc = AddBitmapText(528f, 188f, numberStyle, 48);
			}
			mCost_mc.String = mCard.Cost.ToString();
		}

        /// <summary>
        /// Removes the cost display from the plate before destroying it, then clears the field so
        /// SetCostText rebuilds it.
        /// </summary>
        void RemoveCost() {
            if (mCost_mc != null) {
                mPlate_mc.removeChild(mCost_mc);
                mCost_mc.Destroy();
                mCost_mc = null;
            }
        }

        /// <summary>
        /// Hidden at first; its resting y is saved for SetMaxBalloonVisibility.
        /// </summary>
        void AddBalloon() {
            mMaxBalloon_mc = AsMovieClip(mAsset_mc, "max_balloon_mc");
            mMaxBalloon_mc.visible = false;
            mMaxBalloonY = mMaxBalloon_mc.y;
        }

        /// <summary>
        /// Shows the current card in the thumbnail.
        /// </summary>
        void UpdateCardThumbnail() {
            mCardThumb_mc.Update(mCard, CardSort.GETTIME, 0f);
            mCardThumb_mc.visible = true;
        }

        /// <summary>
        /// Guards against a null card. Each skill view gets its text for the mode, and the summon
        /// card's Japanese name is drawn in a fixed highlight color wherever a summon exists.
        /// </summary>
        void UpdateSkills(bool isMaxDisplay) {
            if (mCard == null) {
                return;
            }
            mSkill_1_mc.UpdateSkill(mCard.Skill_Primary, isMaxDisplay);
            mSkill_2_mc.UpdateSkill(mCard.Skill_Secondary, isMaxDisplay);

            ICard summon1 = isMaxDisplay ? mCard.Skill_Primary.MaxSummon : mCard.Skill_Primary.Summon;
            if (summon1 != null) {
                mSkill_1_mc.UpdateTargetWordColor(summon1.Name_JP, new Color(0.8666667f, 0.3882353f, 0.24313726f));
            }
            ICard summon2 = isMaxDisplay ? mCard.Skill_Secondary.MaxSummon : mCard.Skill_Secondary.Summon;
            if (summon2 != null) {
                mSkill_2_mc.UpdateTargetWordColor(summon2.Name_JP, new Color(0.8666667f, 0.3882353f, 0.24313726f));
            }
        }

        /// <summary>
        /// Running tweens are stopped first, so a quick toggle cannot leave a fade half done. To
        /// show the balloon, it starts transparent and 20 units above its resting y. It fades in
        /// over 0.1 s while sliding down to rest over 0.2 s. Hiding snaps y straight back to rest.
        /// </summary>
        void SetMaxBalloonVisibility(bool visible) {
            RemoveTweens(mMaxBalloon_mc);

            mMaxBalloon_mc.visible = visible;
            if (visible) {
                mMaxBalloon_mc.alpha = 0f;
                mMaxBalloon_mc.y = mMaxBalloonY - 20f;
                FadeIn(mMaxBalloon_mc, 0.1f, 0f, false, "linear");
                MoveTo(mMaxBalloon_mc, mMaxBalloon_mc.x, mMaxBalloonY, 0.2f, 0f, false, "easeOutExpo");
            } else {
                mMaxBalloon_mc.y = mMaxBalloonY;
            }
        }
	}
}
