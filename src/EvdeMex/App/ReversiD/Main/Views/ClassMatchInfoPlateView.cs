using UnityEngine;
using pumpkin.display;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Essentials;
using EvdeMex.App.ReversiD.Main.Models;
using EvdeMex.App.ReversiD.Views;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// The class match plate outside the ranking mode: in its centre, the class points with the
    /// gauge from the class's first point to the next class's, and the points still needed.
    /// </summary>
    public class ClassMatchInfoPlateView : ClassMatchInfoPlateViewBase {
        private MovieClip mCenterView_mc;

        public ClassMatchInfoPlateView(MovieClip asset, ImmutableClassMatchStatusModel statusModel) : base(asset, statusModel) {
            mCenterView_mc = AsMovieClip(mAsset_mc, "center_view_mc");

            AddChildren();
            Layout();
        }

        protected override void AddChildren() {
            base.AddChildren();

            AddClassPoint();
            AddPointGauge();
            AddLastHighestClassInformation(AsMovieClip(mAsset_mc, "best_label_mc"));
        }

        protected override void Layout() {
            base.Layout();
        }

        private void AddClassPoint() {
            SetBitmapText(mCenterView_mc, "point_num", mNowClassPointStyle, 105f, mStatusModel.ClassPoint.ToString(), Align.RIGHT);
            int toNext = Mathf.Max(0, mStatusModel.NextClassFromPoint - mStatusModel.ClassPoint);
            SetBitmapText(mCenterView_mc, "next_num", NumberStyle.CLASS_DIAMOND100i, 40f, toNext.ToString(), Align.RIGHT);
        }

        /// <summary>
        /// The gauge's bar is scaled by how far the points are from the class's first point to the
        /// next class's; at the top class (no next point) it is full.
        /// </summary>
        private void AddPointGauge() {
            var bar_mc = AsMovieClip(AsMovieClip(mCenterView_mc, "gauge_mc"), "bar_mc");
            int range = mStatusModel.NextClassFromPoint - mStatusModel.ClassFromPoint;
            bar_mc.scaleX = range <= 0 ? 1f : Mathf.Clamp01((mStatusModel.ClassPoint - mStatusModel.ClassFromPoint) / (float)range);
        }
    }
}
