/*
 * Lets the player pick a battle helper, grouped by tribe under three tabs, and hands the chosen
 * helper back through the callback given at construction. Appearing loads the needed SWF bundles,
 * fetches the helper list once through an API cache, and then builds the tab and the list. The
 * selected tribe is kept in mTribe, and every cell lookup uses it as the first index into the
 * helper list. Switching tabs therefore only resets the row count and scroll position. The first
 * cell callback shows the helper's card detail, and the second invokes the selection callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class SelectHelperViewController : AbstractBattleDetailViewController
    {
        /// <summary>
        /// Receives the chosen helper. When it is null, selecting a row does nothing.
        /// </summary>
        private Action<BattleHelperModel> mSelectCallback;

        /// <summary>
        /// Loaded once and cleared in Destroy; indexing it by tribe gives that tribe's helpers.
        /// </summary>
        private BattleHelperListModel mHelperList;

        private TabView mTabView_mc;
        private ListView<HelperCell> mListView_mc;

        /// <summary>
        /// Tribe of the current tab. It starts on GOD, which matches tab index 0 selected in
        /// AddTab.
        /// </summary>
        private Tribe mTribe = Tribe.GOD;

        public SelectHelperViewController(DisplayObjectContainer container, BattleAreaModel area, Action<BattleHelperModel> selectCallback) : base(container, Content.SELECT_BATTLE_HELPER, area)
        {
            Title = "協力者選擇";

            mSelectCallback = selectCallback;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);

            StartAppearTask();
        }

        public override void Destroy()
        {
            mHelperList = null;

            base.Destroy();
        }

        public override bool ProfileHeaderHidden()
        {
            return true;
        }

        protected override void AddViews()
        {
            AddTab();
            // The list is placed below the tab using the tab's position and height, so AddTab must
            // run first.
            AddListView();
        }

        protected override void RemoveViews()
        {
            RemoveTab();
            RemoveListView();
        }

        /* Task Helper */

        private void StartAppearTask()
        {
            MainScene.Instance.Lock(true);

            RunAppearTask
            (
              LoadSwfBundles(LinkageSWF.HELPER, LinkageSWF.CARD_TRIBE_CELL, LinkageSWF.COMMON_SKILL_ICON)
            , RetrieveHelpers()
            , Routine.Func(() =>
            {
                MainScene.Instance.Unlock();

                AddViews();
            })
            );
        }

        private System.Collections.IEnumerator RetrieveHelpers()
        {
            // A list already loaded on an earlier appear is reused without another request.
            if (mHelperList != null)
            {
                yield break;
            }

            MainScene.Instance.Lock(true);

            BattleHelperAPICache apiCache = new BattleHelperAPICache();

            // On success the list is stored, and the unlock is left to the final step of
            // StartAppearTask. On error the scene is unlocked and an alert is shown whose close
            // button pops this screen.
            apiCache.Retrieve((BattleHelperListModel helpers) =>
            {
                mHelperList = helpers;

                apiCache.Destroy();
            },
            (APIError apiError) =>
           {
               MainScene.Instance.Unlock();

               AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (IAlert alert, int index) =>
               {
                   NavigationController.PopViewController();
               }, "關閉");

               apiCache.Destroy();
           });

            // Yields once per frame until the success callback fills the list, which holds back
            // the next appear step.
            while (mHelperList == null)
            {
                yield return null;
            }
        }

        private void AddTab()
        {
            RemoveTab();

            MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.HELPER, "HelperTabView");

            Rect contentRect = LayoutUtils.RECT_EXCLUDE_TAB_NAV_BAR;

            MovieClip titleText_mc = mc.getChildByName<MovieClip>("HelperText");
            titleText_mc.scaleX = titleText_mc.scaleY = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            // The title is centred horizontally in the content rect and placed 80 units times the
            // scale below its top, for example 40 at a scale of 0.5.
            titleText_mc.x = contentRect.x + contentRect.width * 0.5f;
            titleText_mc.y = contentRect.y + 80 * titleText_mc.scaleY;

            mView_mc.addChild(titleText_mc);

            MovieClip tab_mc = mc.getChildByName<MovieClip>("HelperTab");
            // Three tabs, mapped to tribes by IndexToTribe. A tab change goes through
            // UpdateHeader.
            mTabView_mc = new TabView(tab_mc, 3, (TabView sender, int newIndex) =>
            {
                UpdateHeader(newIndex);
            });
            mTabView_mc.scaleY = mTabView_mc.scaleX = LayoutUtils.SCALE_X_EXCLUDE_TAB_NAV_BAR;
            mTabView_mc.x = contentRect.x - 14 * mTabView_mc.scaleX;
            // The tab sits 50 scaled units below the title and 14 scaled units left of the content
            // edge.
            mTabView_mc.y = titleText_mc.y + 50 * titleText_mc.scaleY;
            mTabView_mc.UpdateBaseLayerToTop();
            mTabView_mc.Update(0);

            mView_mc.addChild(mTabView_mc);
        }

        private void RemoveTab()
        {
            if (mTabView_mc != null)
            {
                mTabView_mc.Destroy();
                mView_mc.removeChild(mTabView_mc);
                mTabView_mc = null;
            }
        }

        private void UpdateHeader(int index)
        {
            mTribe = IndexToTribe(index);
            // This uses mListView_mc, so it relies on the list view existing whenever a tab is
            // changed.
            List<BattleHelperModel> list = mHelperList[mTribe];

            mTabView_mc.Update(index);
            mListView_mc.UpdateCellCount(list.Count);
            // Rows are refilled from the new tribe's list by UpdateCell as they come into view.
            mListView_mc.ScrollToTop();
        }

        private void AddListView()
        {
            RemoveListView();

            List<BattleHelperModel> list = mHelperList[mTribe];

            // The table starts at the tab's bottom edge, its y plus its base height.
            float tableHeight = mTabView_mc.y + mTabView_mc.BaseHeight;
            Rect tableRect = LayoutUtils.CalculateContentRect(tableHeight, LayoutUtils.TAB_BAR_H);

            mListView_mc = new ListView<HelperCell>(null, CreateCell, UpdateCell);

            mListView_mc.UpdateTableRect(tableRect, 0, 30, 30);
            mListView_mc.UpdateCellCount(list.Count);
            mListView_mc.MaskEnabled = true;

            mView_mc.addChild(mListView_mc);
        }

        private void RemoveListView()
        {
            if (mListView_mc != null)
            {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);

                mListView_mc = null;
            }
        }

        HelperCell CreateCell()
        {
            HelperCell cell = new HelperCell((ITableCell sender, bool isLongTouch) =>
            {
                // The lookup goes through mTribe at tap time, so the tapped row maps into the
                // current tab's list.
                BattleHelperModel model = mHelperList[mTribe][sender.Index];
                MutableCardModel card = model.HelperCard.CopyAsMutableCardModel();
                PresentOthersCardDetail(card, null);
            }
            , (ITableCell sender) =>
            {
                if (mSelectCallback != null)
                {
                    BattleHelperModel selectedModel = mHelperList[mTribe][sender.Index];
                    mSelectCallback(selectedModel);
                }
            });

            // The selection sound is set only when the area defines a click sound.
            if (!string.IsNullOrEmpty(mArea.StageSelectClick))
            {
                cell.SetSelectionSe(mArea.StageSelectClick);
            }

            return cell;
        }

        private void UpdateCell(HelperCell cell)
        {
            BattleHelperModel model = mHelperList[mTribe][cell.Index];
            cell.Update(model);
        }

        private Tribe IndexToTribe(int index)
        {
            Tribe tribe = Tribe.UNKNOWN;

            // Tab 0 is GOD, 1 is DEMON and 2 is DRAGON; any other index yields UNKNOWN.
            switch (index)
            {
                case 0:
                    tribe = Tribe.GOD;
                    break;

                case 1:
                    tribe = Tribe.DEMON;
                    break;

                case 2:
                    tribe = Tribe.DRAGON;
                    break;
            }

            return tribe;
        }
    }
}
