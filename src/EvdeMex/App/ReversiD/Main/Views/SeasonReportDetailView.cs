/*
 * Detail page for one season's report: a class match info plate with a ranking button and a battle
 * record plate, placed in a class match asset. The asset is scaled to the content width and
 * wrapped in a ScrollView. The content area is fixed to the rect below the profile header and nav
 * bar, and top padding is always the scaled default. The constructor builds the children, runs
 * Layout, then builds the scroll view, which measures the already scaled asset.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// シーズンレポートの詳細ページ
    /// </summary>
    public class SeasonReportDetailView : AppDisplayObjectContainer
    {
        /// <summary>
        /// シーズンレポートの詳細情報
        /// </summary>
        private ImmutableSeasonReportDetailModel mDetail;

        /// <summary>
        /// パディング上辺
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
        /// ランキングボタンが押された時のコールバック
        /// </summary>
        private Action mRankingCallback;

        /// <summary>
        /// スクロールビュー
        /// </summary>
        private ScrollView mScrollView_mc;

        /// <summary>
        /// クラスマッチ情報
        /// </summary>
        private ClassMatchInfoPlateViewBase mInfoPlate_mc;

        /// <summary>
        /// １シーズンの戦績
        /// </summary>
        private ClassMatchBattleRecordView mBattleRecord_mc;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="detail">対象シーズンのレポート詳細情報</param>
        /// <param name="rankingCallback">ランキングボタンを押したときのコールバック</param>
        public SeasonReportDetailView(ImmutableSeasonReportDetailModel detail, Action rankingCallback)
        {
            this.mContentRect = LayoutUtils.RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
            // For example, a 768-wide rect gives scale 0.75 and a top padding of 4.5.
            this.mResizedScale = this.mContentRect.width / 1024f;
            this.mPaddingTop = 6f * this.mResizedScale;

            this.mDetail = detail;
            this.mRankingCallback = rankingCallback;

            this.AddChildren();
            Layout();
            // Must come after Layout, since the scroll height uses the scaled asset height.
            this.AddScrollView();
        }

        public override void Destroy()
        {
            // No null checks are made: the constructor always creates the info plate, battle
            // record view and scroll view.
            this.mInfoPlate_mc.Destroy();
            this.mBattleRecord_mc.Destroy();
            this.mScrollView_mc.Destroy();
            base.Destroy();
        }

        protected override void Layout()
        {
            base.Layout();
            Scale(mAsset_mc, this.mResizedScale);
        }

        /// <summary>
        /// 子を追加する
        /// </summary>
        private void AddChildren()
        {
            var asset = LinkageSWF.CreateMovieClip(LinkageSWF.CLASSMATCH, "SeasonReportDetailView");
            this.AddAsset(asset);

            this.AddClassMatchInfoPlate();
            this.AddBattleRecordPlate();
        }

        /// <summary>
        /// スクロールビューの追加
        /// </summary>
        private void AddScrollView()
        {
            // 要素のサイズ
            var viewWidth = this.mContentRect.width;
            var viewHeight = this.mContentRect.height;

            // スクロールビューの追加
            this.mScrollView_mc = new ScrollView(viewWidth, viewHeight, this.mPaddingTop, 0f, 0f);
            this.mScrollView_mc.AddItem(this.mAsset_mc);
            var contentWidth = viewWidth;
            // The scaled asset height plus a 20-unit bottom margin times mResizedScale; for
            // example, 15 extra at scale 0.75.
            var contentHeight = this.mAsset_mc.height + 20f * this.mResizedScale;
            this.mScrollView_mc.ContentSize = new Vector2(contentWidth, contentHeight);
            this.mScrollView_mc.ScrollBarHidden = true;
            // Inserted at index 0 of this container.
            base.addChildAt(this.mScrollView_mc, 0);

            this.mScrollView_mc.x = this.mContentRect.x;
            this.mScrollView_mc.y = this.mContentRect.y;
        }

        /// <summary>
        /// クラスマッチ情報を追加
        /// </summary>
        private void AddClassMatchInfoPlate()
        {
            this.mInfoPlate_mc = ClassMatchInfoPlateViewBase.Create(this.mDetail.Status, this.mRankingCallback);
            this.mAsset_mc.addChild(this.mInfoPlate_mc);
        }

        /// <summary>
        /// 戦績を追加する
        /// </summary>
        private void AddBattleRecordPlate()
        {
            // The record view wraps the asset's "battleRecordPlate_mc" child clip and fills it
            // from the detail's BattleRecord.
            var container = AsMovieClip(this.mAsset_mc, "battleRecordPlate_mc");
            this.mBattleRecord_mc = new ClassMatchBattleRecordView(container, this.mDetail.BattleRecord);
            this.mAsset_mc.addChild(this.mBattleRecord_mc);
        }
    }
}
