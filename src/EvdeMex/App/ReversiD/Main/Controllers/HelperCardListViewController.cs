/*
 * Shows one row per tribe in TRIBE_ORDER (three rows), each holding the user's helper card for
 * that tribe. On appear, the scene is locked while SWF bundles load and the deck list is fetched,
 * then unlocked before the list view is built. Tapping a row's card opens its detail and refreshes
 * the rows on return. The other row action opens an edit screen for that tribe, or shows an alert
 * when the card box holds no card of that tribe. The list view is removed on both disappear and
 * destroy.
 */
namespace EvdeMex.App.ReversiD.Main.Controllers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using EvdeMex.App.ReversiD.Alerts;
    using EvdeMex.App.ReversiD.Assets;
    using EvdeMex.App.ReversiD.Common.Essentials;
    using EvdeMex.App.ReversiD.Main.Models;
    using EvdeMex.App.ReversiD.Main.Views;
    using EvdeMex.App.ReversiD.Main.Helpers;
    using EvdeMex.App.ReversiD.Utils;
    using EvdeMex.App.ReversiD.Views;
    using pumpkin.display;
    using UnityEngine;

    public class HelperCardListViewController : AppViewController
    {
        /// <summary>
        /// Row index maps to tribe through this array, and its length sets the cell count, so index
        /// 1 is always DEMON.
        /// </summary>
        private static readonly Tribe[] TRIBE_ORDER = new Tribe[]
        {
            Tribe.GOD, Tribe.DEMON, Tribe.DRAGON
        };

        /// <summary>
        /// Set by the success callback in RetrieveDeckList and not cleared on disappear, so later
        /// appearances reuse it without a new request.
        /// </summary>
        private DeckValidator mDeckValidator;
        /// <summary>
        /// Null whenever no list is shown; RemoveListView destroys it and resets it to null.
        /// </summary>
        private ListView<HelperCardCell> mHelperCardListView_mc;

        public HelperCardListViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.CARD_BOX_HELPER_LIST;
            Title = "協力者指定棋子";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            NavigationController.NavigationBar.HiddenDetail = true;
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            StopAppearTask();
            RemoveListView();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            RemoveListView();
            base.Destroy();
        }

        private void StartAppearTask()
        {
            // The scene stays locked until the last step of the task unlocks it, or until the
            // deck-list error callback does.
            MainScene.Instance.Lock();
            StopAppearTask();
            // Steps run in order, so AddListView only runs once the bundles are loaded and
            // mDeckValidator is available for the row callbacks.
            RunAppearTask(
                LoadSwfBundles(LinkageSWF.CARD_TRIBE_CELL, LinkageSWF.DECK, LinkageSWF.COMMON_SKILL_ICON),
                RetrieveDeckList(),
                Routine.Func(() =>
                {
                    MainScene.Instance.Unlock();
                    AddListView();
                })
            );
        }

        private void AddListView()
        {
            // Removing any existing list first means a repeated call replaces the list instead of
            // stacking a second one on mView_mc.
            RemoveListView();

            Func<HelperCardCell> createCell = CreateHelperCardCell;
            Action<HelperCardCell> updateCell = UpdateHelperCardCell;

            mHelperCardListView_mc = new ListView<HelperCardCell>(null, createCell, updateCell);
            mHelperCardListView_mc.UpdateTableRect(LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR, 0f, 30f, 30f, 0f);

            // Built from the DECK bundle loaded by the appear task, so this must run after that
            // load.
            MovieClip labelHelperSelectText = LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "HelperSelectText");
            mHelperCardListView_mc.AddScrollViewChild(labelHelperSelectText, 40f, 40f);
            // One cell per tribe; with three tribes the list has three cells.
            mHelperCardListView_mc.UpdateCellCount(TRIBE_ORDER.Length);

            mView_mc.addChild(mHelperCardListView_mc);
        }

        private void RemoveListView()
        {
            if (mHelperCardListView_mc != null)
            {
                mHelperCardListView_mc.Destroy();
                mView_mc.removeChild(mHelperCardListView_mc);
                mHelperCardListView_mc = null;
            }
        }

        private HelperCardCell CreateHelperCardCell()
        {
            HelperCardCell cell = new HelperCardCell(OnSelectHelperLeaderCard, OnSelectChangeHelper);
            return cell;
        }

        private void UpdateHelperCardCell(HelperCardCell cell)
        {
            Tribe tribe = TRIBE_ORDER[cell.Index];
            // The helper for a tribe may be null, and it is passed to the cell unchanged.
            ImmutableCardModel helper = UserManager.Instance.User.Helper[tribe];
            cell.Update(tribe, helper);
        }

        private void OnSelectHelperLeaderCard(ITableCell sender, bool isLongTouch)
        {
            Tribe tribe = TRIBE_ORDER[sender.Index];
            ImmutableCardModel helper = UserManager.Instance.User.Helper[tribe];

            // A row with no helper does nothing when its card is tapped.
            if (helper != null)
            {
                // The detail screen works on a mutable copy, and that copy is what the callback
                // below registers or removes.
                var card = helper.CopyAsMutableCardModel();
                PresentNavigatablePosessionCardDetail(card, null, true, mDeckValidator, null,
                    saledCard =>
                    {
                        // A null result means the card was not sold, so the copy is set again as
                        // helper; otherwise the sold card is dropped from the validator by UqId.
                        // Both paths then reload the visible rows.
                        if (saledCard == null)
                        {
                            UserManager.Instance.ChangeHelper(card);
                            mHelperCardListView_mc.ReloadVisibleCells();
                        }
                        else
                        {
                            mDeckValidator.RemoveCardByUqId(card.UqId);
                            mHelperCardListView_mc.ReloadVisibleCells();
                        }
                    });
            }
        }

        private void OnSelectChangeHelper(ITableCell sender)
        {
            Tribe tribe = TRIBE_ORDER[sender.Index];
            // The edit screen is only pushed when the card box has at least one card of this row's
            // tribe.
            bool exist = mDeckValidator.CardBox.ExistTargetTribe(tribe);
            if (!exist)
            {
                string message = "棋箱沒有" + CommonDefinition.GetName(tribe) + "屬性的角色，無法指定。";
                Alert.Create(CameraHelper.AlertLayer, null, message, null, "關閉", "sfx_sys005");
                return;
            }

            var viewController = new HelperCardEditViewController(NavigationController.ContentView, mDeckValidator, tribe);
            NavigationController.PushViewController(viewController);
        }

        private IEnumerator RetrieveDeckList()
        {
            // A cached validator makes this step finish at once without a request.
            if (mDeckValidator != null)
            {
                yield break;
            }

            // The success callback clears this flag, and the loop below polls it once per frame.
            bool waiting = true;
            var api = new DeckListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, deckValidator) =>
            {
                mDeckValidator = deckValidator;
                waiting = false;
            }, (sender, apiError) =>
            {
                // The final unlock step never runs on error, so the scene is unlocked here; the
                // alert's button pops this controller.
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError,
                    (alert, index) => NavigationController.PopViewController(), "關閉");
            });
            api.Send(DeckType.NORMAL, true, true);

            while (waiting)
            {
                yield return null;
            }
        }
    }
}
