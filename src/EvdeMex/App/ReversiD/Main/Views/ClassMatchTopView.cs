/*
 * Builds the class match top screen in one of two forms, chosen once at construction by whether
 * the season report is being totalled at the current API clock time. The normal form has the info,
 * daily battle and stock plates, a season report button and a battle start footer. The
 * totalization form has only the info plate and a season report button. The asset is scaled to the
 * content width and wrapped in a ScrollView inserted at index 0, so the footer is drawn above it.
 * A tick handler refreshes the footer's stamina cost once the half-stamina bonus is gone, then
 * unregisters itself.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Helpers;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Models;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// クラスマッチのトップビュー
    /// </summary>
    public class ClassMatchTopView : AppDisplayObjectContainer
    {
        /// <summary>
        /// シーズン集計を表示している際のメッセージのタテマージン
        /// </summary>
        private const float TOTALIZATION_MESSAGE_MARGIN_TOP = 120f;

        /// <summary>
        /// クラスマッチ情報
        /// </summary>
        private ImmutableClassMatchInfoModel mClassMatchInfo;

        /// <summary>
        /// 所持スタミナボーナス情報
        /// </summary>
        private ImmutableBonusListModel mActiveBonusList;

        /// <summary>
        /// パディング上辺
        /// 0の場合は座標調整用の数値をデフォルト値にする
        /// </summary>
        private float mPaddingTop;

        /// <summary>
        /// コンテンツのリサイズ用のスケール
        /// </summary>
        private float mResizedScale;

        /// <summary>
        /// 表示領域の矩形
        /// </summary>
        private Rect mContentRect;

        /// <summary>
        /// 対戦開始ボタンのコールバック
        /// </summary>
        private Action mStartCallback;

        /// <summary>
        /// デッキ変更ボタンのコールバック
        /// </summary>
        private Action mDeckCallback;

        /// <summary>
        /// シーズンレポート一覧への遷移用ボタンが押された時のコールバック
        /// </summary>
        private Action mSeasonReportCallback;

        /// <summary>
        /// ランキングボタンが押された時のコールバック
        /// </summary>
        private Action mRankingButtonCallback;

        /// <summary>
        /// スクロールビュー
        /// </summary>
        private ScrollView mScrollView_mc;

        /// <summary>
        /// クラスマッチ情報
        /// </summary>
        private ClassMatchInfoPlateViewBase mInfoPlateView_mc;

        /// <summary>
        /// デイリーバトル情報
        /// </summary>
        private ClassMatchDailyBattleInfoPlate mClassMatchDailyBattleInfoPlate;

        /// <summary>
        /// クラスマッチストック
        /// </summary>
        private ClassMatchStockPlate mClassMatchStockPlate;

        /// <summary>
        /// フッター部分
        /// </summary>
        private BattleStartFooterView mFooter_mc;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="paddingTop">表示領域の上辺の余白、0の場合はデフォルト値</param>
        /// <param name="contentRect">表示領域の矩形</param>
        /// <param name="classMatchInfo">クラスマッチ情報</param>
        /// <param name="activeBonusList">所持スタミナ情報</param>
        /// <param name="startCallback">対戦開始ボタンのコールバック</param>
        /// <param name="deckCallback">デッキ変更ボタンのコールバック</param>
        /// <param name="seasonReportCallback">シーズンレポート一覧への遷移用ボタンのコールバック</param>
        /// <param name="rankingButtonCallback">ランキングボタンが押された時のコールバック</param>
        public ClassMatchTopView(float paddingTop, Rect contentRect, ImmutableClassMatchInfoModel classMatchInfo, ImmutableBonusListModel activeBonusList, Action startCallback, Action deckCallback, Action seasonReportCallback, Action rankingButtonCallback)
        {
            this.mPaddingTop = paddingTop;
            this.mContentRect = contentRect;
            // Content width relative to a 1024-unit design width; for example, a 768-wide rect
            // gives 0.75.
            this.mResizedScale = this.mContentRect.width / 1024f;

            this.mClassMatchInfo = classMatchInfo;
            this.mActiveBonusList = activeBonusList;
            this.mStartCallback = startCallback;
            this.mDeckCallback = deckCallback;
            this.mSeasonReportCallback = seasonReportCallback;
            this.mRankingButtonCallback = rankingButtonCallback;

            // Order matters: Layout scales the asset the children were added to, and AddScrollView
            // measures the scaled asset and reads the footer, so it must come after both.
            this.AddChildren();
            Layout();
            this.AddScrollView();

            // Unregistered in Destroy, or earlier by OnTick itself.
            APIClock.Instance.RegisterTickEvent(this.OnTick);
        }

        public override void Destroy()
        {
            // Unregistered first so OnTick cannot run against a view being torn down.
            APIClock.Instance.UnregisterTickEvent(this.OnTick);

            if (this.mInfoPlateView_mc != null)
            {
                this.mInfoPlateView_mc.Destroy();
            }

            // The daily battle plate, stock plate and footer exist only in the normal form, hence
            // the null checks. The scroll view is always created by the constructor.
            if (this.mClassMatchDailyBattleInfoPlate != null)
            {
                this.mClassMatchDailyBattleInfoPlate.Destroy();
            }

            if (this.mClassMatchStockPlate != null)
            {
                this.mClassMatchStockPlate.Destroy();
            }

            if (this.mFooter_mc != null)
            {
                this.mFooter_mc.Destroy();
            }

            this.mScrollView_mc.Destroy();

            base.Destroy();
        }

        /// <summary>
        /// 必要スタミナの更新
        /// </summary>
        /// <param name="newStamina">新しい必要スタミナ</param>
        public void UpdateRequiredStamina(int newStamina)
        {
            // In the totalization form there is no footer, so stamina updates are ignored.
            if (this.mFooter_mc == null)
            {
                return;
            }

            mFooter_mc.Update(newStamina, 0);
            mFooter_mc.UpdateStaminaZeroBalloon();
        }

        protected override void Layout()
        {
            base.Layout();
            Scale(mAsset_mc, this.mResizedScale);
        }

        /// <summary>
        /// スタッツ集計中の表示かどうか
        /// 正式にはシーズンレポート画面からのリンク先として表示されているか
        /// </summary>
        private bool IsTotalizationDisplay
        {
            // Derived from the footer's absence rather than the clock, so it stays consistent with
            // what was built even after the totalization period changes.
            get { return this.mFooter_mc == null; }
        }

        /// <summary>
        /// 子を追加する
        /// </summary>
        private void AddChildren()
        {
            // Evaluated once; a later change in totalization status does not rebuild the view.
            var totalization = this.mClassMatchInfo.Status.SeasonReport.IsTotalization(APIClock.Instance.Now);
            if (totalization)
            {
                this.AddTotalizationView();
            }
            else
            {
                this.AddTopView();
            }
        }

        /// <summary>
        /// シーズンレポートが集計中でない場合のトップビューを追加
        /// </summary>
        private void AddTopView()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "ClassMatchTopView");
            this.AddAsset(asset);

            this.AddClassMatchInfoPlate();
            this.AddDailyBattleInfoPlate();
            this.AddStockPlate();
            this.AddSeasonReportButton(AsMovieClip(mAsset_mc, "SeasonReportButton"));
            this.AddFooter();
        }

        /// <summary>
        /// シーズンレポートが集計中のトップビューを追加
        /// </summary>
        private void AddTotalizationView()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "ClassMatchTotalizationView");
            this.AddAsset(asset);

            this.AddClassMatchInfoPlate();
            this.AddTotalizationMessage();
        }

        /// <summary>
        /// シーズンレポートが集計中であることのメッセージを追加
        /// </summary>
        private void AddTotalizationMessage()
        {
            var container = AsMovieClip(this.mAsset_mc, "footer_mc");
            // Places the message container 120 × mResizedScale below the info plate's bottom edge;
            // for example, at scale 0.75 the gap is 90 units.
            container.y = this.mInfoPlateView_mc.y + this.mInfoPlateView_mc.height + TOTALIZATION_MESSAGE_MARGIN_TOP * this.mResizedScale;
            this.AddSeasonReportButton(AsMovieClip(container, "SeasonReportButton"));
        }

        /// <summary>
        /// フッターを追加
        /// </summary>
        private void AddFooter()
        {
            // The cost comes from the base class match stamina adjusted by BonusHelper for the
            // active bonuses.
            var stamina = BonusHelper.GetRequiredStamina(this.mClassMatchInfo.ClassMatchStamina, this.mActiveBonusList);

            this.mFooter_mc = new BattleStartFooterView(DeckType.CLASS_MATCH, this.mDeckCallback, this.mStartCallback, true);
            // Added to this container rather than to mAsset_mc, so the footer is neither scaled
            // nor scrolled with the content.
            this.addChild(this.mFooter_mc);

            // Must follow the footer's creation, because UpdateRequiredStamina returns early when
            // there is no footer.
            UpdateRequiredStamina(stamina);

            if (LiliaNavHelper.RequiredLiliaIconAt(LiliaStatusBit.CLASSMATCH))
            {
                mFooter_mc.ShowLiliaIcon();
            }
        }

        /// <summary>
        /// スクロールビューの追加
        /// </summary>
        private void AddScrollView()
        {
            // 要素のサイズ
            var viewWidth = this.mContentRect.width;
            // The viewport excludes the footer's BaseHeight when a footer exists; for example, a
            // 700-high rect with a 100-unit base leaves 600.
            var viewHeight = this.mContentRect.height - (this.IsTotalizationDisplay ? 0f : this.mFooter_mc.BaseHeight);

            // 縦の余白は指定されていなければデフォルト値にする
            var FOOTER_MARGIN_TOP = this.mPaddingTop == 0f ? 6f * this.mResizedScale : this.mPaddingTop;

            // スクロールビューの追加
            this.mScrollView_mc = new ScrollView(viewWidth, viewHeight, FOOTER_MARGIN_TOP, 0f, 0f);
            this.mScrollView_mc.AddItem(this.mAsset_mc);
            var contentWidth = viewWidth;
            // Scroll height is the scaled asset height plus a bottom margin of 120 in the
            // totalization form or 20 otherwise, both times mResizedScale. For example, an asset
            // 900 high at scale 0.75 in the normal form gives 915.
            var contentHeight = this.mAsset_mc.height + (this.IsTotalizationDisplay ? TOTALIZATION_MESSAGE_MARGIN_TOP : 20f) * this.mResizedScale;
            this.mScrollView_mc.ContentSize = new Vector2(contentWidth, contentHeight);
            this.mScrollView_mc.ScrollBarHidden = true;
            // Index 0 keeps the scroll view beneath the footer added earlier.
            base.addChildAt(this.mScrollView_mc, 0);

            this.mScrollView_mc.x = this.mContentRect.x;
            this.mScrollView_mc.y = this.mContentRect.y;
        }

        /// <summary>
        /// クラスマッチ情報を追加
        /// </summary>
        private void AddClassMatchInfoPlate()
        {
            // Create builds the plate from the match status and wires the ranking button to the
            // caller's callback.
            this.mInfoPlateView_mc = ClassMatchInfoPlateViewBase.Create(this.mClassMatchInfo.Status, this.mRankingButtonCallback);
            this.mAsset_mc.addChild(this.mInfoPlateView_mc);
        }

        /// <summary>
        /// デイリーバトル情報を追加
        /// </summary>
        private void AddDailyBattleInfoPlate()
        {
            var container = AsMovieClip(this.mAsset_mc, "DailyBattleInfoPlate");
            this.mClassMatchDailyBattleInfoPlate = new ClassMatchDailyBattleInfoPlate(container, this.mClassMatchInfo);
            this.mAsset_mc.addChild(this.mClassMatchDailyBattleInfoPlate);
        }

        /// <summary>
        /// クラスマッチストック
        /// </summary>
        private void AddStockPlate()
        {
            var container = AsMovieClip(this.mAsset_mc, "StockPlate");
            this.mClassMatchStockPlate = new ClassMatchStockPlate(container, this.mClassMatchInfo.StockReward);
            this.mAsset_mc.addChild(this.mClassMatchStockPlate);
        }

        /// <summary>
        /// シーズンレポートボタンを追加
        /// </summary>
        /// <param name="target">ボタンの配置先</param>
        private void AddSeasonReportButton(MovieClip target)
        {
            UIShiftDownButton.Create(
                target,
                sender =>
                {
                    // The callback is read at press time, so a null callback makes the button do
                    // nothing.
                    if (mSeasonReportCallback != null)
                    {
                        mSeasonReportCallback();
                    }
                },
                null
            );
        }

        /// <summary>
        /// 1000msごとにスタミナ倍率が変わったかどうかを調べる
        /// </summary>
        /// <param name="sender">メソッドに渡された引数</param>
        /// <param name="args">APIClockEventArgs</param>
        private void OnTick(object sender, APIClockEventArgs args)
        {
            // A null bonus list counts as no bonus. While a half-stamina bonus is active, each
            // tick does nothing. The first tick without one unregisters the handler and recomputes
            // the cost once, even if no bonus was active at construction.
            var exist = mActiveBonusList == null ? false : mActiveBonusList.ExistHalfStaminaBonusNow();
            if (!exist)
            {
                APIClock.Instance.UnregisterTickEvent(this.OnTick);

                // スタミナが変わった
                var newStamina = BonusHelper.GetRequiredStamina(this.mClassMatchInfo.ClassMatchStamina, this.mActiveBonusList);
                this.UpdateRequiredStamina(newStamina);
            }
        }
    }
}
