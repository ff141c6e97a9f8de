/*
 * Plays the master status achievement effect. The large status icon and its caption are both
 * stopped at the frame labelled with the status name, scaled to MIN_SCALE and centred on the
 * stage. StartAnimation then grows each from zero back to that scale. It relies on the
 * constructor's Layout having run first.
 */
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;
using System;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// マスターステータス達成演出
    /// </summary>
    public class MasterStatusAchievedView : AppDisplayObjectContainer
    {
        /// <summary>
        /// マスターステータスアイコン（大）
        /// </summary>
        private MovieClip mStatusIconLarge_mc;

        /// <summary>
        /// マスターステータス到達テキスト
        /// </summary>
        private MovieClip mStatusAchievedText_mc;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mcLabelName">マスターステータス名（フレームラベル名）</param>
        public MasterStatusAchievedView(string mcLabelName)
        {
            this.AddChildren(mcLabelName);

            this.Layout();
        }

        /// <summary>
        /// アニメーションを開始する
        /// </summary>
        public void StartAnimation(Action completeCallback)
        {
            AudioManager.PlayAudioEvent("sfx_sys054_s");

            // The laid-out scale is captured before zeroing, so the tween returns the clip to the
            // size Layout gave it.
            var scale = this.mStatusIconLarge_mc.scaleX;
            this.Scale(this.mStatusIconLarge_mc, 0);
            this.ScaleTo(this.mStatusIconLarge_mc, scale, 0.4f, 0.1f, false, "easeInExpo");

            scale = this.mStatusAchievedText_mc.scaleX;
            this.Scale(this.mStatusAchievedText_mc, 0);
            // The icon grows from 0.1 s to 0.5 s and the text from 0.7 s to 1.1 s, so
            // completeCallback runs about 1.1 s after the start.
            this.ScaleTo(this.mStatusAchievedText_mc, scale, 0.4f, 0.7f, false, "easeInExpo")
                .OnComplete(() =>
                {
                    completeCallback();
                });

        }

        protected override void Layout()
        {
            base.Layout();

            Scale(this.mStatusIconLarge_mc, LayoutUtils.MIN_SCALE);
            Scale(this.mStatusAchievedText_mc, LayoutUtils.MIN_SCALE);

            this.mStatusIconLarge_mc.x = LayoutUtils.STAGE_W * 0.5f;
            this.mStatusIconLarge_mc.y = LayoutUtils.STAGE_H * 0.5f;

            this.mStatusAchievedText_mc.x = LayoutUtils.STAGE_W * 0.5f;
            // The caption's y is the icon's y plus the icon's full scaled height, which puts it
            // below the centred icon.
            this.mStatusAchievedText_mc.y = this.mStatusIconLarge_mc.y + this.mStatusIconLarge_mc.height;
        }

        /// <summary>
        /// 子を追加する
        /// </summary>
        /// <param name="mcLabelName"></param>
        private void AddChildren(string mcLabelName)
        {
            this.mStatusIconLarge_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "IconStatusLarge");
            // The clip is stopped on the frame labelled with the status name, and the caption clip
            // below is set the same way.
            mStatusIconLarge_mc.gotoAndStop(mcLabelName);
            this.addChild(this.mStatusIconLarge_mc);

            this.mStatusAchievedText_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE, "TextStatusAchieved");
            mStatusAchievedText_mc.gotoAndStop(mcLabelName);
            this.addChild(this.mStatusAchievedText_mc);
        }
    }
}
