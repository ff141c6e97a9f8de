/*
 * Runs the screen where one target card absorbs a chosen list of material cards. On appear it
 * drops protected materials, loads display bundles and fetches a check model from the server, then
 * builds the top view, whose gold, experience, level, skill-rate and HP/ATK figures all come from
 * that check model, the target and the current material list. Materials are picked in a pushed
 * card-box controller that hands back a new list. Executing the upgrade sends the same kind of
 * figures to the server. On success the deck validator and user data are updated, an animation
 * plays and a result detail is shown, after which the screen restarts with the upgraded card or
 * pops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class PowerUpViewController : AppViewController
    {
        /// <summary>
        /// The card being upgraded; BackTop replaces it with the result's CardAfter so later checks
        /// and views use the upgraded card.
        /// </summary>
        private MutableCardModel mPowerUpTargetCard;
        /// <summary>
        /// Materials chosen so far. The field is replaced with a new list, not edited, when the
        /// picker returns or CheckMaterialList runs, and it is emptied after a finished upgrade.
        /// </summary>
        private List<ImmutableCardModel> mCurrentMaterialList;

        /// <summary>
        /// Fetched once and reused, since RetrievePowerUpCheck returns early when it is set. Every
        /// calculation in UpdateTopView and ExecPowerUp dereferences it, so neither may run before
        /// it arrives.
        /// </summary>
        private ImmutablePowerUpCheckModel mPowerUpCheck;
        /// <summary>
        /// Result of the last upgrade call: set in OnPowerUpSuccess, read by the animation and the
        /// result detail, and cleared in BackTop.
        /// </summary>
        private ImmutablePowerUpResultModel mResult;
        private PowerUpValidator mPowerUpValidator;

        /// <summary>
        /// At most one of these two views is attached at a time, because both Add methods call
        /// RemoveAllViews first.
        /// </summary>
        private PowerUpTopView mTopView_mc;
        private PowerUpAnimationView mAnimationView_mc;

        public PowerUpViewController(pumpkin.display.DisplayObjectContainer container, PowerUpValidator powerUpValidator, MutableCardModel card) : base(container)
        {
            Content = Content.CARD_BOX_POWER_UP;
            Title = "強化 合成";
            mPowerUpValidator = powerUpValidator;
            mPowerUpTargetCard = card;
            mCurrentMaterialList = new List<ImmutableCardModel>();
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // Filtering runs on every Appear, so any material now flagged as protected is dropped
            // before the figures are computed and shown.
            CheckMaterialList();
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // The views are rebuilt on each Appear, so they are torn down here, while the material
            // list and check model are kept.
            RemoveAllViews();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // The cached material state is cleared only on Destroy, not on Disappear, so it
            // persists across Disappear and Appear cycles.
            CardBoxStateCache.Unset(CardBoxCacheKey.POWER_UP_MATERIAL);
            RemoveAllViews();
            base.Destroy();
        }

        void StartAppearTask()
        {
            // The lock is released either in the final step below or in the check request's error
            // callback.
            MainScene.Instance.Lock(true);
            // AddTopView is placed after RetrievePowerUpCheck because UpdateTopView dereferences
            // mPowerUpCheck.
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CARD_TRIBE_CELL, LinkageSWF.CHARACTER),
                RetrievePowerUpCheck(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddTopView();
                })
            );
        }

        IEnumerator RetrievePowerUpCheck()
        {
            // A check fetched on an earlier Appear is reused, so returning from the material
            // picker does not repeat the request.
            if (mPowerUpCheck != null)
            {
                yield break;
            }
            var api = new CardBoxPowerUpCheckAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, check) =>
                {
                    mPowerUpCheck = check;
                },
                (sender, apiError) =>
                {
                    // On error mPowerUpCheck stays null and the wait loop below keeps yielding;
                    // the alert's button pops the screen.
                    MainScene.Instance.Unlock();
                    AlertsFactory.CreateAPIError(
                        CameraHelper.AlertLayer,
                        apiError,
                        (alert, index) =>
                        {
                            NavigationController.PopViewController();
                        },
                        "關閉"
                    );
                }
            );
            // The check request is keyed by Id, whereas the upgrade request in ExecPowerUp uses
            // UqId.
            api.Send(mPowerUpTargetCard.Id);
            // Yields one frame at a time until the success callback sets the field.
            while (mPowerUpCheck == null)
            {
                yield return null;
            }
        }

        void AddTopView()
        {
            RemoveAllViews();
            mTopView_mc = new PowerUpTopView(
                mPowerUpTargetCard,
                (card, isLongTouch) =>
                {
                    SelectCard(card, isLongTouch);
                },
                (cardBoxStateType) =>
                {
                    PushMaterialsViewController(cardBoxStateType);
                },
                () =>
                {
                    ExecPowerUp();
                }
            );
            // UpdateTopView is also the step that adds the new view to mView_mc.
            UpdateTopView();
        }

        void RemoveTopView()
        {
            if (mTopView_mc != null)
            {
                mTopView_mc.Destroy();
                mView_mc.removeChild(mTopView_mc);
                mTopView_mc = null;
            }
        }

        /// <summary>
        /// A long press opens the card detail. A tap on the target card leaves this screen, and a
        /// tap on any other card opens the material picker in its NORMAL state.
        /// </summary>
        void SelectCard(ImmutableCardModel card, bool isLongTouch)
        {
            if (isLongTouch)
            {
                PresentCardDetail(card);
                return;
            }
            
            if (mPowerUpTargetCard.UqId == card.UqId)
            {
                NavigationController.PopViewController();
            }
            else
            {
                PushMaterialsViewController(CardBoxStateType.NORMAL);
            }
        }

        void PresentCardDetail(ImmutableCardModel card)
        {
            PresentNavigatablePosessionCardDetail(
                card as MutableCardModel,
                null,
                true,
                mPowerUpValidator.DeckValidator,
                (toContent, targetCard) =>
                {
                    // 無し
                },
                (saledCard) => {
                    // A non-null argument means a card was sold from the detail, so it leaves the
                    // deck validator; selling the target ends this screen, while selling a
                    // material only drops it from the list.
                    if (saledCard != null)
                    {
                        mPowerUpValidator.DeckValidator.RemoveCardByUqId(saledCard.UqId);

                        if (saledCard == mPowerUpTargetCard)
                        {            
                            NavigationController.PopViewController();
                        }
                        else
                        {
                            mCurrentMaterialList.Remove(saledCard);
                            UpdateTopView();
                        }
                    }
                    else
                    {
                        // Nothing was sold, so the target's thumbnail is reloaded and the figures
                        // are recomputed after the protection check below.
                        mTopView_mc.ReloadBaseCardThumb();

                        // ベースの装飾をしていて選択から外れたカードは強化素材から除外する
                        if (mCurrentMaterialList.Contains(card) && card.IsProtect)
                        {
                            mCurrentMaterialList.Remove(card);
                        }
                        
                        UpdateTopView();
                    }
                }
            );
        }

        /// <summary>
        /// Recomputes every figure from the check model, the target and the whole current list, so
        /// it must run after any change to either; it also adds the top view to mView_mc.
        /// </summary>
        void UpdateTopView()
        {
            // Gold depends only on the target and the number of materials, so any three materials
            // cost the same as any other three.
            var needGold = mPowerUpCheck.CalculateNeedGold(mPowerUpTargetCard, mCurrentMaterialList.Count);
            // The view shows CalculateActualObtainEXPAfter, whereas the request in ExecPowerUp
            // sends CalculateObtainEXPAfter.
            var obtainExp = mPowerUpCheck.CalculateActualObtainEXPAfter(mPowerUpTargetCard, mCurrentMaterialList);
            var expProgress = mPowerUpCheck.CalculateEXPProgressAfter(mPowerUpTargetCard, mCurrentMaterialList);
            var attainLevel = mPowerUpCheck.CalculateAtainLevelAfter(mPowerUpTargetCard, mCurrentMaterialList);
            var nextLevelExp = mPowerUpCheck.CalculateNextLevelEXPAfter(mPowerUpTargetCard, mCurrentMaterialList);
            var primarySkillLevelUpRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
            var secondarySkillLevelUpRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
            var availableHPPlus = mPowerUpCheck.CalculateAvailableHPPlus(mPowerUpTargetCard, mCurrentMaterialList);
            var availableATKPlus = mPowerUpCheck.CalculateAvailableATKPlus(mPowerUpTargetCard, mCurrentMaterialList);
            mTopView_mc.Update(
                needGold,
                obtainExp,
                expProgress,
                attainLevel,
                nextLevelExp,
                primarySkillLevelUpRate,
                secondarySkillLevelUpRate,
                availableHPPlus,
                availableATKPlus,
                mCurrentMaterialList
            );
            mView_mc.addChild(mTopView_mc);
        }

        void AddAnimationView()
        {
            RemoveAllViews();
            // The tab bar hidden here is shown again in AddAfterCardDetailView.
            NavigationController.NavigationBar.Hidden = true;
            if (TabBarController != null)
            {
               TabBarController.TabBar.Hidden = true;
            }
            // The animation is given the materials and the result before BackTop clears them.
            mAnimationView_mc = new PowerUpAnimationView(mPowerUpTargetCard, mCurrentMaterialList, mResult);
            mView_mc.addChild(mAnimationView_mc);
            mAnimationView_mc.StartAnimation((sender) =>
            {
                AddAfterCardDetailView();
            });
        }

        void RemoveAnimationView()
        {
            if (mAnimationView_mc != null)
            {
                mAnimationView_mc.Destroy();
                mView_mc.removeChild(mAnimationView_mc);
                mAnimationView_mc = null;
            }
        }

        void AddAfterCardDetailView()
        {
            RemoveAllViews();
            MainScene.Instance.Unlock();
            if (TabBarController != null)
            {
               TabBarController.TabBar.Hidden = false;
            }
            NavigationController.NavigationBar.Title = Title + "結果";
            PresentCardDetailAfterPowerUp();
        }

        void RemoveAllViews()
        {
            RemoveTopView();
            RemoveAnimationView();
        }

        /// <summary>
        /// The picker gets a copy of the list, so its edits do not touch mCurrentMaterialList until
        /// its callback replaces the field and pops back here; the next Appear then filters the
        /// list and rebuilds the view.
        /// </summary>
        void PushMaterialsViewController(CardBoxStateType cardBoxStateType)
        {
            // Only the top view is removed; the animation view is not shown while materials are
            // being picked.
            RemoveTopView();
            var materialList = new List<ImmutableCardModel>(mCurrentMaterialList);

            var materialCardBox = new PowerUpMaterialCardBoxViewController(mContainer_mc, cardBoxStateType, mPowerUpValidator, mPowerUpCheck, mPowerUpTargetCard, materialList, (newMaterialList) =>
            {
                mCurrentMaterialList = newMaterialList;
                NavigationController.PopViewController();
            });
            NavigationController.PushViewController(materialCardBox, Content.UNKNOWN);
        }

        /// <summary>
        /// Keeps materials whose IsProtect is false in a new list. For example, [A, B (protected),
        /// C] becomes [A, C], and an empty list stays empty.
        /// </summary>
        void CheckMaterialList()
        {
            var newMaterials = new List<ImmutableCardModel>();
            mCurrentMaterialList.ForEach(material =>
            {
                if (material.IsProtect == false)
                {
                    newMaterials.Add(material);
                }
            });
            mCurrentMaterialList = newMaterials;
        }

        /// <summary>
        /// If the materials contain an A-rank normal card, a confirmation alert is shown first.
        /// Only a positive choice calls back in with force set, which skips the check; any other
        /// choice sends nothing.
        /// </summary>
        void ExecPowerUp(bool force = false)
        {
            if (force == false && mPowerUpCheck.ContainARankNormalCards(mCurrentMaterialList) == true)
            {
                AlertsFactory.CreatePowerUpARankNormalCards(CameraHelper.AlertLayer, (sender, index) =>
                {
                    if (sender.IsSelectPositive == true)
                    {
                        ExecPowerUp(true);
                    }
                });
                return;
            }
            // The lock is held until OnPowerUpSuccess finishes preloading or OnPowerUpError runs.
            // PvP is disconnected here and reconnected in OnPowerUpError or BackTop.
            MainScene.Instance.Lock(true);
            DisconnectPvP();
            var api = new CardBoxPowerUpAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                (sender, result) =>
                {
                    OnPowerUpSuccess(result);
                },
                (sender, apiError) => {
                    OnPowerUpError(apiError);
                }
            );
            // These figures are computed again from the current list at send time rather than
            // taken from the last UpdateTopView.
            var needGold = mPowerUpCheck.CalculateNeedGold(mPowerUpTargetCard, mCurrentMaterialList.Count);
            var obtainExp = mPowerUpCheck.CalculateObtainEXPAfter(mPowerUpTargetCard, mCurrentMaterialList);
            var primarySkillLevelUpRate = mPowerUpCheck.CalculatePrimarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
            var secondarySkillLevelUpRate = mPowerUpCheck.CalculateSecondarySkillLevelUpRate(mPowerUpTargetCard, mCurrentMaterialList);
            var availableHPPlus = mPowerUpCheck.CalculateAvailableHPPlus(mPowerUpTargetCard, mCurrentMaterialList);
            var availableATKPlus = mPowerUpCheck.CalculateAvailableATKPlus(mPowerUpTargetCard, mCurrentMaterialList);
            api.Send(mPowerUpTargetCard.UqId, mCurrentMaterialList, needGold, obtainExp, primarySkillLevelUpRate, secondarySkillLevelUpRate, availableHPPlus, availableATKPlus);
        }

        /// <summary>
        /// Mirrors the upgrade locally before any UI runs: the deck validator takes the result card
        /// in place of the target and drops each consumed material, then user data is updated from
        /// the result.
        /// </summary>
        void OnPowerUpSuccess(ImmutablePowerUpResultModel result)
        {
            mResult = result;
            mPowerUpValidator.DeckValidator.ReplaceCard(mResult.CardAfter);
            foreach (var card in mCurrentMaterialList)
            {
                mPowerUpValidator.DeckValidator.RemoveCardByUqId(card.UqId);
            }
            UserManager.Instance.UpdatePowerUpResult(mResult);
            var assetIds = new List<String>();
            // Only the target's character asset is preloaded; the variant string depends on
            // whether the device is a tablet.
            assetIds.Add(mPowerUpTargetCard.AssetId);
            var controllRoutine = Routine2.Serial(
                AssetBundleUtils.PreloadCharas(assetIds, UnityUtils.IsTablet ? "Main" : "512", true),
                Routine2.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddAnimationView();
                })
            );
            UnityUtils.StartCoroutine(controllRoutine);
        }

        void OnPowerUpError(APIError apiError)
        {
            // Reconnects the PvP link dropped in ExecPowerUp; the alert's button then pops this
            // screen.
            ConnectPvP();
            MainScene.Instance.Unlock();
            AlertsFactory.CreateAPIError(
                CameraHelper.AlertLayer,
                apiError,
                (alert, index) =>
                {
                    NavigationController.PopViewController();
                },
                "關閉"
            );
        }

        /// <summary>
        /// Shows the target before and after. With a LiliaReward, closing ignores any navigation or
        /// sale request and goes straight to FinishPowerUp, and the detail gets no deck validator.
        /// </summary>
        void PresentCardDetailAfterPowerUp()
        {
            bool hasLiliaNavReward = mResult.LiliaReward != null;
            var detail = new PosessionCardDetailViewController(
                CameraHelper.ModalLayer,
                mPowerUpTargetCard,
                mResult.CardAfter,
                (sender) =>
                {
                    if (hasLiliaNavReward)
                    {
                        DestroyCardDetailViewController(sender);
                        FinishPowerUp();
                    }
                    else
                    {
                        var content = sender.WantsNavigateContentWhenClosed;
                        var navigateCard = sender.WantsNavigateCardWhenClosed;
                        var saledCard = sender.SaledCard;
                        DestroyCardDetailViewController(sender);
                        
                        // A request to open the power-up or evolution top jumps to the card box
                        // tab with the chosen card's UqId, which bypasses FinishPowerUp and
                        // BackTop.
                        if (content == Content.CARD_BOX_POWER_UP_TOP || content == Content.CARD_BOX_EVOLUTION_TOP)
                        {
                            var options = new NavigationOptions();
                            options.CardUqId = navigateCard.UqId;
                            
                            MainSceneHelper.SelectTab(TabContent.CARD_BOX, content, options);
                        }
                        else if (saledCard != null)
                        {
                            // A card sold from the result detail leaves the deck validator before
                            // BackTop checks whether the target still exists.
                            mPowerUpValidator.DeckValidator.RemoveCardByUqId(saledCard.UqId);
                            FinishPowerUp();
                        }
                        else
                        {
                            FinishPowerUp();
                        }
                    }
                }
            );
            if (hasLiliaNavReward == false)
            {
                detail.SetDeckValidator(mPowerUpValidator.DeckValidator);
            }
            detail.Appear(true);
        }

        void FinishPowerUp()
        {
            if (mResult != null && mResult.LiliaReward != null)
            {
                var panel = LiliaNavMainPanelViewController.Create(
                    CameraHelper.ModalLayer,
                    (toContent) => {
                        // A plain close (UNKNOWN) means staying on this feature, so the top view is rebuilt.
                        if (toContent == Content.UNKNOWN)
                        {
                            BackTop();
                        }
                        else
                        {
                            MainSceneHelper.JumpToTabContent(toContent);
                        }
                    }
                );
                // The panel's close callback decides between BackTop and a tab jump.
                panel.ShowWhenCompletedStatus(mResult.LiliaReward);
            }
            else
            {
                BackTop();
            }
        }

        /// <summary>
        /// Resets for another round: the materials are cleared, the target becomes the result card
        /// and the result is dropped. If the card is gone from the deck, for example because it was
        /// sold, or it can no longer be upgraded, the screen pops instead of rebuilding the top
        /// view.
        /// </summary>
        void BackTop()
        {
            ConnectPvP();
            mCurrentMaterialList = new List<ImmutableCardModel>();
            // Reads mResult before the next line clears it.
            mPowerUpTargetCard = mResult.CardAfter;
            mResult = null;
            if (mPowerUpValidator.DeckValidator.ExistCard(mPowerUpTargetCard.UqId) == false)
            {
                NavigationController.PopViewController();
                return;
            }
            var disableReason = PowerUpValidator.GetPowerUpDisableReason(mPowerUpTargetCard);
            if (disableReason == CardDisableReason.ENABLE)
            {
                AddTopView();
            }
            else
            {
                NavigationController.PopViewController();
            }
        }
    }
}
