/*
 * Builds the card evolution screen from a base card and an evolution model. It shows a status cell
 * for the base card, a row of needed-item thumbnails with a button under each, a status cell for
 * the resulting card, a blinking reason label and an execute button. Taps go back to the caller
 * through the Action fields, and tooltips are shown in place. After the caller changes the needed
 * items it calls UpdateNeedItems, which refreshes counts and buttons. That call then runs
 * CheckEvolution again, so the execute button and the reason label follow EvolutionValidator.
 */
using UnityEngine;
using pumpkin.events;
using pumpkin.display;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.UIControls;
using System.Collections.Generic;
using System;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class EvolutionView : AppDisplayObjectContainer
    {
        private Action<ImmutableCardModel, bool> mSelectBaseCardCallback;
        private Action<ImmutableCardModel, bool> mSelectEvolutionCardCallback;
        private Action<int, bool> mSelectNeedItemCallback;
        private Action<int, bool> mSelectNotificationCallback;
        private Action mEvolveCallback;

        private ImmutableCardModel mBaseCard;
        private ImmutableEvolutionCardModel mEvolutionCard;

        public EvolutionView(
            ImmutableCardModel baseCard,
            ImmutableEvolutionCardModel evolutionCard,
            Action<ImmutableCardModel, bool> selectBaseCardCallback,
            Action<ImmutableCardModel, bool> selectEvolutionCardCallback,
            Action<int, bool> selectNeedItemCallback,
            Action<int, bool> selectNotificationCallback,
            Action evolveCallback
        )
        {
            mBaseCard = baseCard;
            mEvolutionCard = evolutionCard;
            mSelectBaseCardCallback = selectBaseCardCallback;
            mSelectEvolutionCardCallback = selectEvolutionCardCallback;
            mSelectNeedItemCallback = selectNeedItemCallback;
            mSelectNotificationCallback = selectNotificationCallback;
            mEvolveCallback = evolveCallback;
            // AddChildren reads the card models and callbacks, so they must be stored first.
            AddChildren();
        }

        public override void Destroy()
        {
            mBaseCardStatus_mc.Destroy();
            mEvolutionCardStatus_mc.Destroy();
            // The tooltip is removed first, which also takes its listener off the stage.
            RemoveEvoItemTooltip();
            RemoveReason();
            RemoveNeedItems();
            base.Destroy();
        }

        public void ReloadBeforeCard()
        {
            mBaseCardStatus_mc.ReloadThumb();
        }

        /// <summary>
        /// Called by the owner after the selected needed items change, so that counts, button
        /// visibility and the execute state are brought back in line.
        /// </summary>
        public void UpdateNeedItems()
        {
            // Every entry in mItemThumbs is created as an EvolutionNeedItemThumbnail in
            // AddNeedItems, so the cast holds.
            mItemThumbs.ForEach(thumb => {
                var thumb_mc = thumb as EvolutionNeedItemThumbnail;
                thumb_mc.UpdateCount();
            });

            mButtons.ForEach(btn => {
                UpdateButton(btn);
            });

            CheckEvolution();
        }

        public float GetAssetY()
        {
            return mAsset_mc.y;
        }

        protected override void Layout()
        {
            base.Layout();

            // The centering runs with both card thumbnails hidden, and they are shown again
            // afterwards.
            mBaseCardStatus_mc.SetVisibleThumb(false);
            mEvolutionCardStatus_mc.SetVisibleThumb(false);
            LayoutUtils.SetCenterOfRectExcludeTabNavBar(mAsset_mc);
            mBaseCardStatus_mc.SetVisibleThumb(true);
            mEvolutionCardStatus_mc.SetVisibleThumb(true);
        }

        private void AddChildren()
        {
            var evo_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CARD_EVOLVE, "EvolutionView");
            evo_mc.stopAll();
            AddAsset(evo_mc);

            // Order matters: CheckEvolution below reads mReason_mc and mExecButton, so AddReason
            // and InitExecButton must run before it.
            AddBaseCardStatus();
            AddNeedItems();
            AddEvolutionCardStatus();
            AddEvoItemTooltip();
            AddReason();
            InitExecButton();

            CheckEvolution();
            Layout();
        }

        private BlinkView mReason_mc;

        private void AddReason()
        {
            // Guard so a repeated call does not wrap reason_mc a second time.
            if (mReason_mc != null)
            {
                return;
            }
            mReason_mc = new BlinkView(AsMovieClip(mAsset_mc, "reason_mc"));
            mAsset_mc.addChild(mReason_mc);
        }

        private void RemoveReason()
        {
            if (mReason_mc != null)
            {
                mReason_mc.Destroy();
                mAsset_mc.removeChild(mReason_mc);
                mReason_mc = null;
            }
        }

        /// <summary>
        /// Runs at build time and again from UpdateNeedItems.
        /// </summary>
        private void CheckEvolution()
        {
            var reason = EvolutionValidator.GetEvolutionDisableReason(mBaseCard, mEvolutionCard);
            var isOK = (reason == EvolveDisableReason.OK);
            mExecButton.Enabled = isOK;
            mReason_mc.visible = !isOK;
            // The reason enum value is used directly as the frame number of reason_mc, so each
            // reason needs a matching frame.
            mReason_mc.AssetAsMovieClip.gotoAndStop((int)reason);
            // Only the SELECT_NEED_ITEMS reason blinks. Every other reason stops any blink left
            // running from an earlier check.
            if (reason == EvolveDisableReason.SELECT_NEED_ITEMS)
            {
                mReason_mc.BlinkAlpha(3f, 0f, 1f);
            }
            else
            {
                mReason_mc.StopBlinkAlpha();
            }
        }

        private EvolutionCardStatusCell mBaseCardStatus_mc;
        private EvolutionCardStatusCell mEvolutionCardStatus_mc;

        private void AddBaseCardStatus()
        {
            // The tap handler passes the stored mBaseCard, not the sender, along with whether the
            // tap was a long touch.
            mBaseCardStatus_mc = new EvolutionCardStatusCell((sender, isLongTouch) => {
                mSelectBaseCardCallback.Invoke(mBaseCard, isLongTouch);
            }, null);
            mBaseCardStatus_mc.y = 20;
            // Inserted at index 0 so it sits beneath every other child of the asset.
            mAsset_mc.addChildAt(mBaseCardStatus_mc, 0);
            // The base card has no evolution type of its own, so UNKNOWN is passed.
            mBaseCardStatus_mc.Update(EvolutionType.UNKNOWN, mBaseCard);
        }

        private void AddEvolutionCardStatus()
        {
            mEvolutionCardStatus_mc = new EvolutionCardStatusCell((sender, isLongTouch) => {
                mSelectEvolutionCardCallback.Invoke(mEvolutionCard.Card, isLongTouch);
            }, null);
            mEvolutionCardStatus_mc.y = 680;
            mAsset_mc.addChild(mEvolutionCardStatus_mc);
            mEvolutionCardStatus_mc.Update(mEvolutionCard.EvoType, mEvolutionCard.Card);
        }

        private MovieClip mNeedItems_mc;
        private List<Thumbnail> mItemThumbs;
        private List<UIShiftDownButton> mThumbButtons;
        private List<UIShiftDownButton> mButtons;

        private void AddNeedItems()
        {
            mNeedItems_mc = AsMovieClip(mAsset_mc, "needItems_mc");
            mItemThumbs = new List<Thumbnail>();
            mThumbButtons = new List<UIShiftDownButton>();
            mButtons = new List<UIShiftDownButton>();

            int index = 0;

            // Thumbnails are spaced 219 units apart starting at x = 66, so indices 0, 1, 2 land at
            // 66, 285, 504.
            foreach (var needItem in mEvolutionCard.NeedItems)
            {
                var thumb_mc = new EvolutionNeedItemThumbnail();
                thumb_mc.Update(needItem);
                thumb_mc.x = index * 219 + 66;
                thumb_mc.y = 10;
                thumb_mc.Index = index;
                mNeedItems_mc.addChild(thumb_mc);
                mItemThumbs.Add(thumb_mc);

                // A tap on a needed item that is an evolution item opens its tooltip. Any other
                // tap is reported to the caller by index.
                var thumbBtn = new UIShiftDownButton(thumb_mc, sender => {
                    var item = sender.Tag as ImmutableEvolutionNeedItemModel;
                    if(item.EvoItem != null){
                        ShowEvoItemTooltip(thumb_mc);    
                    }else{
                        mSelectNeedItemCallback.Invoke(thumb_mc.Index, sender.IsLongTouch);
                    }
                }, null);
                // Long touch is only enabled when the needed item is a card.
                thumbBtn.EnabledLongTouch = (needItem.Card != null);
                thumbBtn.Tag = needItem;
                thumbBtn.DisabledColor = Color.white;
                mThumbButtons.Add(thumbBtn);

                // Buttons are named from button_mc_1. Frame 2 is shown for an evolution item and
                // frame 3 otherwise.
                var btn_mc = AsMovieClip(mNeedItems_mc, string.Format("button_mc_{0}", index + 1));
                var frame = (needItem.EvoItem != null) ? 2 : 3;
                btn_mc.gotoAndStop(frame);
                // This handler sends evolution items to mSelectNeedItemCallback and cards to
                // mSelectNotificationCallback. Unlike the thumbnail handler, it checks each
                // callback for null first.
                var btn = new UIShiftDownButton(btn_mc, sender => {
                    var item = sender.Tag as ImmutableEvolutionNeedItemModel;
                    if(item.EvoItem != null && mSelectNeedItemCallback != null){
                        mSelectNeedItemCallback.Invoke(thumb_mc.Index, sender.IsLongTouch);
                    }    
                    if (item.Card != null && mSelectNotificationCallback != null)
                    {
                        mSelectNotificationCallback.Invoke(thumb_mc.Index, sender.IsLongTouch);
                    }
                }, null);
                btn.Tag = needItem;
                UpdateButton(btn);
                mButtons.Add(btn);
                index += 1;
            }
        }

        /// <summary>
        /// Hides the button when its evolution item can't be bought at the current APIClock time,
        /// or when its card is not a notification target. It never sets Visible back to true, so a
        /// button hidden once stays hidden through later UpdateNeedItems calls.
        /// </summary>
        private void UpdateButton(UIShiftDownButton btn){
            var item = btn.Tag as ImmutableEvolutionNeedItemModel;
            if(item.EvoItem != null)
            {
                if(!item.Purchasable(APIClock.Instance.Now))
                {
                    btn.Visible = false;
                }
            }
            if(item.Card != null)
            {
                if(!item.Card.IsNotificationTarget){
                    btn.Visible = false;
                }
            }
        }

        private void RemoveNeedItems()
        {
            // Each list is checked for null and then set to null, so a second call does nothing.
            if (mItemThumbs != null)
            {
                mItemThumbs.ForEach(thumb =>
                {
                    thumb.Destroy();
                });
                mItemThumbs = null;
            }
            if (mThumbButtons != null)
            {
                mThumbButtons.ForEach(btn =>
                {
                    btn.Destroy();
                });
                mThumbButtons = null;
            }
            if (mButtons != null)
            {
                mButtons.ForEach(btn =>
                {
                    btn.Destroy();
                });
                mButtons = null;
            }
        }

        private EvolutionItemTooltip mEvoItemTooltip_mc;

        private void AddEvoItemTooltip()
        {
            if(mEvoItemTooltip_mc != null)
            {
                return;
            }
            // The tooltip is added to this view, not to mAsset_mc, so its position is worked out
            // in this view's coordinates in ShowEvoItemTooltip.
            mEvoItemTooltip_mc = new EvolutionItemTooltip(false);
            this.addChild(mEvoItemTooltip_mc);
        }

        private void RemoveEvoItemTooltip()
        {
            if(mEvoItemTooltip_mc != null)
            {
                // The listener is taken off the stage before Destroy, while the tooltip still
                // exposes the stage reference.
                mEvoItemTooltip_mc.stage.removeEventListener(MouseEvent.MOUSE_DOWN, OnStageMouseDown);
                mEvoItemTooltip_mc.Destroy();
                this.removeChild(mEvoItemTooltip_mc);
                mEvoItemTooltip_mc = null;
            }
        }

        private void ShowEvoItemTooltip(Thumbnail thumb_mc)
        {
            var index = thumb_mc.Index;
            var item = mEvolutionCard.NeedItems[index];
            // The thumbnail position inside the asset is offset by 85 across and -30 down, scaled
            // by the asset's scaleX and moved by the asset origin. The y value also uses scaleX.
            var x = mAsset_mc.x + (mNeedItems_mc.x + thumb_mc.x + 85) * mAsset_mc.scaleX;
            var y = mAsset_mc.y + (mNeedItems_mc.y + thumb_mc.y - 30) * mAsset_mc.scaleX;
            Scale(mEvoItemTooltip_mc, mAsset_mc.scaleX);
            mEvoItemTooltip_mc.Update(item.EvoItem.Id, x, y, () => {
                // The completion callback can arrive after RemoveEvoItemTooltip has cleared the
                // field, so it returns early.
                if(mEvoItemTooltip_mc == null){return;}
                var offset = mEvoItemTooltip_mc.width * 0.5f;
                // Keeps the tooltip, centered on its x, inside the stage. With width 300 the
                // offset is 150, so x = 100 is clamped to 150, and x = STAGE_W - 50 is clamped to
                // STAGE_W - 150.
                if(mEvoItemTooltip_mc.x < offset)
                {
                    mEvoItemTooltip_mc.x = offset;
                }else if(mEvoItemTooltip_mc.x + offset > LayoutUtils.STAGE_W)
                {
                    mEvoItemTooltip_mc.x = LayoutUtils.STAGE_W - offset;
                }
            });
            mEvoItemTooltip_mc.ItemIndex = index;
            // Any mouse-down on the stage then closes the tooltip through OnStageMouseDown.
            mEvoItemTooltip_mc.stage.addEventListener(MouseEvent.MOUSE_DOWN, OnStageMouseDown);
            // The thumbnail's button is disabled while its tooltip is open. HideEvoItemTooltip
            // re-enables it through the stored ItemIndex.
            mThumbButtons[index].Enabled = false;
        }

        private void HideEvoItemTooltip()
        {
            mThumbButtons[mEvoItemTooltip_mc.ItemIndex].Enabled = true;
            // Passing a null id with no callback clears the tooltip.
            mEvoItemTooltip_mc.Update(null, 0, 0, null);
            mEvoItemTooltip_mc.stage.removeEventListener(MouseEvent.MOUSE_DOWN, OnStageMouseDown);
        }

        private void OnStageMouseDown(CEvent e)
        {
            HideEvoItemTooltip();
        }

        private UIButton mExecButton;

        private void InitExecButton()
        {
            MovieClip btn_mc = AsMovieClip(mAsset_mc, "exec_btn");
            mExecButton = new UIShiftDownButton(btn_mc, (sender) => {
                mEvolveCallback.Invoke();
            }, null);
            // The execute button starts in whatever state CheckEvolution sets, which runs right
            // after this in AddChildren.
            mExecButton.EnabledFrame = true;
            mExecButton.DisabledColor = Color.white;
        }
    }
}
