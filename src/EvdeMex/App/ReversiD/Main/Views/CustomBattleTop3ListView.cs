/*
 * Builds the top-3 ranking panel for a custom battle's detail screen. For each entry in the area's
 * TopRanking it adds a row inside content_mc with a card thumbnail, username and point text, and
 * hides the matching placeholder clip. It then wires the ranking button to the callback and adds a
 * stitched guide frame. Destroy releases the button and thumbnails before the base teardown.
 */
using System;
using System.Collections.Generic;

using pumpkin.text;
using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Views;
using EvdeMex.App.ReversiD.UIControls;
using EvdeMex.App.ReversiD.Main.Interfaces;
using EvdeMex.App.ReversiD.Common.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{

    /// <summary>
    /// 大会詳細のトップ3リスト
    /// </summary>
    public class CustomBattleTop3ListView
        : AbstractCustomBattleComponentView
    {
        /// <summary>
        /// Vertical step between ranking rows; row i is shifted down by i times this value.
        /// </summary>
        readonly float LINE_HEIGHT = 72; // 1行の高さ

        ICustomBattleArea mArea;
        MovieClip mContent_mc;
        /// <summary>
        /// Thumbnails are tracked so Destroy can release each one.
        /// </summary>
        List<CardThumbnail> mThumbs = new List<CardThumbnail>();
        UIButton mRanking_btn;
        Action mRankingCallbcak;

        /// <summary>
        /// 大会詳細のトップ3リスト
        /// </summary>
        /// <param name="mc">Mc.</param>
        /// <param name="area">Area.</param>
        public CustomBattleTop3ListView(MovieClip mc, ICustomBattleArea area, Action rankingCallback)
            : base(mc)
        {
            mArea = area;

            // MovieClip関係
            mContent_mc = AppDisplayObjectContainer.AsMovieClip(mAsset_mc, "content_mc");

            // Stored before AddChildren so the button delegate created there can reach it.
            mRankingCallbcak = rankingCallback;

            // 子供を足す
            AddChildren();
        }

        /// <summary>
        /// 破棄する.
        /// </summary>
        public override void Destroy()
        {
            mRanking_btn.Destroy();

            foreach (var i in mThumbs) { i.Destroy(); }
            mThumbs.Clear();

            base.Destroy();
        }

        /// <summary>
        /// 子供を足す
        /// </summary>
        void AddChildren()
        {
            // One row per TopRanking entry. With fewer entries, the unused placeholder clips stay
            // visible.
            for (int i = 0; i < mArea.TopRanking.Count; i++)
            {
                var r = mArea.TopRanking[i];

                var thumb = CardThumbnail.Create();
                mContent_mc.addChild(thumb);
                mThumbs.Add(thumb);
                thumb.x = 110;
                // Rows step by 72, so row 2 puts the thumbnail at y 219, the name at 227 and the
                // points at 228.
                thumb.y = 75 + (i * LINE_HEIGHT);
                Scale(thumb, 0.30f);
                thumb.StatusLabelHidden = true;
                // Shows the user's leader card at 30% scale with its status label hidden.
                thumb.Update(r.User.LeaderCard, CardSort.GETTIME);


                var usernameText = CreateTTFText(400, TextFieldAlign.LEFT, ReversidText.COLOR_LIGHT_GRAY);
                mContent_mc.addChild(usernameText);
                usernameText.x = 175;
                usernameText.y = 83 + (i * LINE_HEIGHT);
                usernameText.text = r.User.Username;

                var pointText = CreateTTFText(175, TextFieldAlign.RIGHT, ReversidText.COLOR_STAMINA_OVER);
                mContent_mc.addChild(pointText);
                pointText.x = 743;
                pointText.y = 84 + (i * LINE_HEIGHT);
                // Points are rendered with a suffix, e.g. 1200 is shown as "1200pt".
                pointText.text = string.Format("{0}pt", r.Point);

                // プレスホルダー削除
                AppDisplayObjectContainer.AsMovieClip(mContent_mc, string.Format("placeholder_mc_{0}", i + 1)).visible = false;
            }

            mRanking_btn = new UIShiftDownButton(AppDisplayObjectContainer.AsMovieClip(mContent_mc, "btn_mc"),
                                             delegate (UIButton sender)
                                             {
                                                 // The ranking button does nothing when no callback
                                                 // was given.
                                                 if (null != mRankingCallbcak)
                                                 {
                                                     mRankingCallbcak();
                                                 }
                                             });

            // The guide frame is attached to the outer asset rather than content_mc.
            StitchedFrameView.AddStitchedFrameViewWithGuide("guideframe_mc",
                                                            mAsset_mc,
                                                            ColorUtils.HexToColor(2236962),
                                                            StitchedFrameView.WidthType.FULL,
                                                            false);
        }
    }

}
