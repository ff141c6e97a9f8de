/*
 * Shows the user's evolution items as a filterable, sortable list and lets each item be sold for
 * gold. Appearing locks the scene, fetches the item list from the server, then builds the header
 * and list view, a filter info list over the fetched items and the cached sort, and fills the
 * list. Refreshes go through UpdateEvoItemList, which rebuilds filter and sort over mEvoItemList;
 * the filter modal, sort modal and sale result alert all call it when they close. Selling runs
 * from a cell tap to a count input alert, a count check and a sale request, then merges the result
 * and refreshes without scrolling.
 */
using System.Collections;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    public class EvolutionBoxViewController : AppViewController
    {
        /// <summary>
        /// Item list from the server; cell indices read from it, and UpdateEvoItemList filters and
        /// sorts it.
        /// </summary>
        private EvoItemListModel mEvoItemList;
        private ListView<EvolutionItemCell> mListView_mc;
        private BoxHeader mHeader_mc;
        /// <summary>
        /// Built from mEvoItemList once the list arrives and holds the checked filters, so it must
        /// exist before UpdateEvoItemList or OnSelectFilter run.
        /// </summary>
        private EvoItemFilterInfoList mFilterInfoList;
        /// <summary>
        /// Sort in effect; loaded from the sort cache on appear and compared with the cache after
        /// the sort modal closes.
        /// </summary>
        private EvolutionItemSort mCurrentSort;

        public EvolutionBoxViewController(DisplayObjectContainer container) : base(container)
        {
            Content = Content.EVOLUTION_BOX;
            Title = "進化道具";
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            // Stops any pending appear task before tearing down the header and list view.
            StopAppearTask();
            RemoveViews();
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            // Unloads the material bundle for each fetched item by Id; skipped if the list was
            // never fetched.
            if (mEvoItemList != null) {
                for (int i = 0, n = mEvoItemList.Count; i < n; i++) {
                    AssetBundleUtils.UnloadEvItemMaterial(mEvoItemList[i].Id, false);
                }
            }
            base.Destroy();
        }

        public override bool PreferredNavigationBarShadowHidden() { return true; }

        private void StartAppearTask()
        {
            // The scene stays locked while loading; the success step and the fetch error path both
            // unlock it.
            MainScene.Instance.Lock(true);
            StopAppearTask();
            RunAppearTask(new IEnumerator[] {
                RetrieveEvolutionItemBoxList(),
                Routine.Func(() => {
                    MainScene.Instance.Unlock();
                    AddViews();
                    mFilterInfoList = new EvoItemFilterInfoList(mEvoItemList);
                    mCurrentSort = EvoItemSortHelper.GetSortCache();
                    UpdateHeader();
                    UpdateEvoItemList(true);
                })
            });
        }

        private IEnumerator RetrieveEvolutionItemBoxList()
        {
            // Cleared only by the success callback; the error path unlocks, stops the appear task
            // and shows an error alert, leaving the loop below waiting.
            bool waiting = true;
            EvolutionItemBoxListAPI api = new EvolutionItemBoxListAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, list) => {
                waiting = false;
                mEvoItemList = list;
            }, (sender, apiError) => {
                MainScene.Instance.Unlock();
                StopAppearTask();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
            });
            api.Send();
            while (waiting) {
                yield return null;
            }
        }

        private void AddViews()
        {
            AddHeader();
            AddListView();
        }

        private void RemoveViews()
        {
            RemoveHeader();
            RemoveListView();
        }

        private void AddHeader()
        {
            mHeader_mc = new BoxHeader();
            mView_mc.addChild(mHeader_mc);
            // Places the header just under the navigation bar, overlapping it by one unit.
            mHeader_mc.y = LayoutUtils.NAV_BAR_H - 1;
            mHeader_mc.AddFilterButton(OnSelectFilter);
            mHeader_mc.AddSortButton(OnSelectSort);
        }

        private void RemoveHeader()
        {
            if (mHeader_mc != null) {
                mHeader_mc.Destroy();
                mView_mc.removeChild(mHeader_mc);
                mHeader_mc = null;
            }
        }

        private void UpdateHeader()
        {
            if (mHeader_mc != null) {
                // The filter button shows whether any filter is checked, and false before the
                // filter list exists.
                mHeader_mc.UpdateFilterButton(mFilterInfoList != null && mFilterInfoList.IsExistCheckedFilter());
                mHeader_mc.UpdateSortButton(EvoItemSortHelper.GetSortLabel(mCurrentSort));
            }
        }

        private void AddListView()
        {
            RemoveListView();
            // The list area starts at the header's bottom edge, shadow excluded, and ends above
            // the tab bar, so the header must be added first.
            var exceptHeader = LayoutUtils.CalculateContentRect(mHeader_mc.y + mHeader_mc.HeightExludeShadow, LayoutUtils.TAB_BAR_H);
            mListView_mc = new ListView<EvolutionItemCell>(null,
                                                           CreateEvolutionItemCell, UpdateEvolutionItemCell,
                                                           null, null);
            mListView_mc.UpdateTableRect(exceptHeader, 0, 30, 30, 0);
            // Inserted at index 0 so it sits beneath the header in draw order.
            mView_mc.addChildAt(mListView_mc, 0);
        }

        private void RemoveListView()
        {
            if (mListView_mc != null) {
                mListView_mc.Destroy();
                mView_mc.removeChild(mListView_mc);
                mListView_mc = null;
            }
        }

        private EvolutionItemCell CreateEvolutionItemCell()
        {
            // A tapped cell opens the sale alert for the item at its index, in the same list whose
            // Count sized the view.
            EvolutionItemCell cell = new EvolutionItemCell((sender) => {
                ShowSaleCountInputAlert(mEvoItemList[sender.Index]);
            });
            return cell;
        }

        private void UpdateEvolutionItemCell(EvolutionItemCell cell)
        {
            cell.Update(mEvoItemList[cell.Index]);
        }

        private void ShowSaleCountInputAlert(EvoItemModel item)
        {
            // Declared before assignment so the callback can read the alert's final selection and
            // count.
            SaleEvoItemInputAlert alert = null;
            alert = AlertsFactory.CreateSaleEvoItemInput(CameraHelper.AlertLayer, item.Name, item.SalePrice, (sender, index) => {
                // Sells only on the positive button with a count above zero.
                if (alert.IsSelectPositive && alert.Count > 0) {
                    Sale(item, alert.Count);
                }
            });
        }

        private void Sale(EvoItemModel item, int count)
        {
            // Rejects a count above what is owned without sending a request: owning 3 and asking
            // for 5 shows the invalid input alert.
            if (item.Count < count) {
                AlertsFactory.CreateInvalidInputEvoItem(CameraHelper.AlertLayer);
                return;
            }
            EvolutionItemBoxSaleAPI api = new EvolutionItemBoxSaleAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, result) => {
                // On success it plays the sound, stores the new gold total, merges the sale into
                // the list and unlocks, then shows gold before and after; closing that alert
                // refreshes the list without scrolling to the top.
                AudioManager.PlayAudioEvent("sfx_sys009");
                UserManager.Instance.UpdateEvolutionResult(result.Gold.After);
                mEvoItemList.MergeSaleResult(result);
                MainScene.Instance.Unlock();
                AlertsFactory.CreateSaleEvolutionItemResult(
                    CameraHelper.AlertLayer, item.Name, count, result.Gold.Before, result.Gold.After,
                    (s, index) => {
                        UpdateEvoItemList(false);
                    }
                );
            }, (sender, apiError) => {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "關閉");
            });
            // Locked just before sending; both callbacks unlock.
            MainScene.Instance.Lock(true);
            api.Send(item.Id, count);
        }

        private void UpdateEvoItemList(bool scrollToTop = true)
        {
            // Order matters: it clears the previous filter and sort, drops items outside the
            // session at the current API time, applies the sort and then the filter, and only
            // after that resizes the list view from the resulting Count.
            mEvoItemList.ResetFilterAndSort();
            mEvoItemList.FilterItemsInSession(APIClock.Instance.Now);
            mEvoItemList.SetSort(mCurrentSort);
            mEvoItemList.SetFilter(mFilterInfoList.Filter);
            if (mListView_mc != null) {
                mListView_mc.UpdateCellCount(mEvoItemList.Count);
                if (scrollToTop) {
                    mListView_mc.ScrollToTop();
                }
            }
        }

        private void OnSelectFilter()
        {
            // Refreshes type filter availability for the current time before the modal is shown.
            mFilterInfoList.UpdateTypeFilterInfoInSession(APIClock.Instance.Now);
            MultiFilterViewController filterViewController = new MultiFilterViewController(CameraHelper.ModalLayer, mFilterInfoList);
            filterViewController.Appear(true);
            filterViewController.CompleteCallback = () => {
                // Scrolls to the top only when the modal reports changed state; the modal is then
                // hidden and destroyed.
                UpdateEvoItemList(filterViewController.IsUpdatedState());
                UpdateHeader();
                filterViewController.Disappear(false);
                filterViewController.Destroy();
                filterViewController = null;
            };
        }

        private void OnSelectSort()
        {
            EvoItemSortViewController sortViewController = new EvoItemSortViewController(CameraHelper.ModalLayer, mCurrentSort);
            sortViewController.Appear(true);
            sortViewController.CompleteCallback = () => {
                // Reads the chosen sort back from the sort cache; the list reloads and scrolls to
                // the top only if it differs from the current sort, while the header label always
                // updates.
                EvolutionItemSort sortItem = EvoItemSortHelper.GetSortCache();
                if (sortItem != mCurrentSort) {
                    mCurrentSort = sortItem;
                    UpdateEvoItemList(true);
                }
                UpdateHeader();
                sortViewController.Disappear(false);
                sortViewController.Destroy();
                sortViewController = null;
            };
        }
    }
}
