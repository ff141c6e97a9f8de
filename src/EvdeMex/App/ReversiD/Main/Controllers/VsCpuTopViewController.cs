/*
 * Single-player top screen: a list of battle worlds built on the base battle-list controller,
 * where a left swipe leads to the player-versus-player top. Appear either pushes the quest list at
 * once, when the destination is the quest area, or locks the scene and runs a short wait, an SWF
 * bundle load, a one-time fetch of the VsCpuModel through an API cache, and then
 * CompleteAppearTask. CompleteAppearTask either hands a requested battle id on for navigation or
 * builds the list. The NavigateBattleDetail override refreshes the model, alerts when the world is
 * no longer active, and otherwise opens the tower, area-selection or stage-selection screen that
 * fits the world.
 */
using pumpkin.display;
using System.Collections;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Caches;
using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Utils;

namespace EvdeMex.App.ReversiD.Main.Controllers
{
    /// <summary>
    /// VS.CPU上部画面
    /// </summary>
    public class VsCpuTopViewController : AbstractBattleListViewController, ISwipableViewController
    {
        protected override bool IsPvP { get { return false; } }

        // -------------- Member --------------

        private VsCpuModel mVsCpuModel = null;
        private VsCpuTopViewHeader mHeader_mc;

        // -------------- Implemented --------------

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public VsCpuTopViewController(DisplayObjectContainer container, MutableTopInfoModel topInfo) : base(container)
        {
            this.Content = Content.VS_CPU_TOP;
            Title = "單人遊玩";
            mTopInfoModel = topInfo;
        }

        public AppViewController CreateNextSwipeViewController()
        {
            // The swipe target is built on the same top info model this screen holds.
            return new VsPlayerTopViewController(mContainer_mc, mTopInfoModel);
        }

        public GestureType GetUsableGestureType()
        {
            return GestureType.SWIPE_TO_LEFT;
        }

        public override void Appear(bool animated, Content destinationContent = Content.UNKNOWN, INavigationOptions navigationOptions = null)
        {
            base.Appear(animated, destinationContent, navigationOptions);
            // On this path the appear task, with its lock and data fetch, never runs, and the
            // navigation options go to the quest list.
            if (destinationContent == Content.QUEST_AREA) {
                PushQuestListViewController(navigationOptions);
                return;
            }

            StartAppearTask();
        }

        public override void Disappear(bool animated)
        {
            base.Disappear(animated);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public override NavigationBarTitleIcon PreferredNavigationBarTitleIcon()
        {
            return NavigationBarTitleIcon.VS_CPU;
        }

        /// <summary>
        /// ナビゲーションバーのスタイルを返却する。各クラスで実装すること。
        /// </summary>
        /// <returns></returns>
        public override NavigationBarStyle PreferredNavigationBarStyle()
        {
            return NavigationBarStyle.LIGHT_BLUE;
        }

        /// <summary>
        /// フィルタの状態管理のためのモデルを作成する。
        /// </summary>
        protected override FilterInfoList<BattleAreaModel> CreateFilterInfoList()
        {
            return BattleFilterFactory.CreateFilterList<BattleAreaModel>(null);
        }

        /// <summary>
        /// ヘッダー部に表示する表示オブジェクトを積める各コントローラで実装してください
        /// </summary>
        protected override AppDisplayObjectContainer CreateListHeaderView()
        {
            // Reads mVsCpuModel, so this must not run before RetrieveVsData has stored the model.
            mHeader_mc = new VsCpuTopViewHeader(
                mVsCpuModel.QuestBonusList,
                mVsCpuModel.QuestNotificationEnabled,
                delegate {
                    PushQuestListViewController();
                }
            );
            return mHeader_mc;
        }

        /// <summary>
        /// 表示するアクティブなバトル対象一覧を取得する各コントローラで実装してください
        /// </summary>
        /// <returns></returns>
        protected override List<BattleAreaModel> GetActiveBattleAreaList()
        {
            // Refreshes the model before the list of worlds is read from it.
            mVsCpuModel.UpdateAll();
            return mVsCpuModel.GetWorldListInSession();
        }

        protected override void CompleteAppearTask()
        {
            base.CompleteAppearTask();
            // When a battle id is requested, the list is not built here. NavigateBattleDetail
            // builds it later only if the entry check fails and no list exists yet.
            if (CurrentNavigationOptions.BattleId != null) {
                NavigateBattleDetailIfPossible(CurrentNavigationOptions.BattleId, CurrentNavigationOptions);
                return;
            }
            AddViews(); // ビューを積む
        }

        protected override void UpdateTimmingSync()
        {
            base.UpdateTimmingSync();
            // The header is refreshed along with the base timing sync, so mHeader_mc must already
            // exist when this runs.
            mHeader_mc.Update();
        }

        protected override void NavigateBattleDetail(BattleAreaModel battleArea, INavigationOptions navigationOptions = null)
        {
            mVsCpuModel.UpdateAll();
            // The model is refreshed just before this lookup, so a world that has ended comes back
            // as null.
            BattleWorldModel world = mVsCpuModel.GetActiveWorldFromId(battleArea.Id);
            if (world == null) {
                // The alert names the inactive area, and closing it pops this controller.
                AlertsFactory.CreateDeactiveEvent(CameraHelper.AlertLayer, battleArea.Name, delegate(IAlert sender, int index) {
                    NavigationController.PopViewController();
                });
                return;
            }

            CheckEntryRule(world, delegate(bool isEntry) {
                if (isEntry) {
                    PushBattleDetailViewController(world, navigationOptions); // 登録済み
                    return;
                }

                if (!ExistListView()) {
                    AddViews(); // リストビューが無ければ表示（チーム設定画面から戻ってきたときもここ）
                }
            });
        }

        protected override BattleAreaCell CreateCell()
        {
            return new BattleAreaWorldCell(SelectCell);
        }

        private void StartAppearTask()
        {
            // ロック処理
            MainScene.Instance.Lock(true);

            // The model fetch comes after the bundle load, and CompleteAppearTask runs last, once
            // mVsCpuModel is set.
            RunAppearTask(
                Routine.Wait(0.1f),
                LoadSwfBundles(LinkageSWF.CARD_BOX, LinkageSWF.BATTLE_COMMON),
                RetrieveVsData(),
                Routine.Func(CompleteAppearTask)
            );
        }

        /// <summary>
        /// VsCpuModelから全体を取得する。
        /// </summary>
        private IEnumerator RetrieveVsData()
        {
            // A model kept from an earlier appear needs no new request.
            if (mVsCpuModel != null) {
                yield break;
            }

            VsCpuAPICache apiCache = new VsCpuAPICache();
            apiCache.Retrieve(
                delegate(VsCpuModel vsModel) {
                    mVsCpuModel = vsModel;
                    // The cache is destroyed in both the success and the error callback, once it
                    // has delivered its result.
                    apiCache.Destroy();
                },
                delegate(APIError apiError) {
                    // ロック解除処理
                    MainScene.Instance.Unlock();

                    AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, delegate(IAlert alert, int index) {
                        // For an undecided class, the cached TOP_INFO entry is dropped and
                        // navigation returns to the root, so the top screen fetches it again. Any
                        // other error just pops this controller.
                        if (apiError.Status == APIStatus.ERRORS_BATTLE_CLASSUNDECIDED) {
                            // 派閥が決まっておらず、イベント想定なしなのでTOP画面を先頭から開き直す
                            APICacheTable.Unset("TOP_INFO");
                            NavigationController.PopToTopViewController();
                        } else {
                            NavigationController.PopViewController();
                        }
                    }, "關閉");
                    apiCache.Destroy();
                }
            );

            // Polls each frame until the success callback has stored the model.
            while (mVsCpuModel == null) {
                yield return null;
            }
        }

        private void PushQuestListViewController(INavigationOptions options = null)
        {
            QuestListViewController controller = new QuestListViewController(mContainer_mc);
            NavigationController.PushViewController(controller, Content.UNKNOWN, options);
        }

        private void PushTowerTopViewController(TowerAreaModel towerArea, INavigationOptions options)
        {
            TowerTopViewController controller = new TowerTopViewController(mContainer_mc, mVsCpuModel, towerArea);
            NavigationController.PushViewController(controller, Content.UNKNOWN, options);
        }

        /// <summary>
        /// 指定の詳細画面に遷移
        /// </summary>
        private void PushBattleDetailViewController(BattleWorldModel battle, INavigationOptions navigationOptions)
        {
            // A tower world is checked first, then a world with several areas. Any other world is
            // treated as a single event battle and opens its stage selection.
            if (battle.AsTowerBattle != null) {
                PushTowerTopViewController(battle.AsTowerBattle, navigationOptions);
                return;
            }

            if (battle.HasMultipleAreas) {
                PushSelectBattleAreaViewController(battle, navigationOptions);
                return;
            }

            PushSelectBattleStageViewController(battle.AsEventBattle, navigationOptions);
        }

        /// <summary>
        /// バトルエリア選択画面に遷移
        /// </summary>
        private void PushSelectBattleAreaViewController(BattleWorldModel battleWorld, INavigationOptions navigationOptions = null)
        {
            SelectBattleAreaViewController controller = new SelectBattleAreaViewController(mContainer_mc, battleWorld);
            NavigationController.PushViewController(controller, Content.UNKNOWN, navigationOptions);
        }
    }
}
