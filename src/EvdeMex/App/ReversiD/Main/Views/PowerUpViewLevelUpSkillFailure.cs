/*
 * Plays the effect shown when a skill level-up fails. It loads an asset holding a title clip and a
 * "failed" clip, both hidden at first. The view is centred horizontally, placed 78% of the way
 * down the stage and scaled by content width over 1024. StartAnimation drops each clip in from 80
 * above with a bounce while fading it in, the second 0.2 seconds after the first. After 2300 ms
 * the whole view slides down 50 and fades out, and only then is the callback invoked, at most
 * once.
 */
using System;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    /// <summary>
    /// スキルレベルアップ失敗時のアニメーション
    /// </summary>
    public class PowerUpViewLevelUpSkillFailure : AppDisplayObjectContainer
    {
        // コールバック
        private Action mAnimatedCallback;
        private MovieClip mTitle_mc;
        private MovieClip mFailed_mc;

        public PowerUpViewLevelUpSkillFailure(Action animatedCallback)
        {
            mAnimatedCallback = animatedCallback;
            AddChildren();
            Layout();
        }

        public override void Destroy()
        {
            // Clearing the callback makes a fade completion or timeout that arrives after Destroy
            // do nothing in Complete.
            mAnimatedCallback = null;
            base.Destroy();
        }

        public void StartAnimation()
        {
            float delay = 0.0f;
            float duration = 0.5f;
            // The laid-out y is kept as the end point and the clip starts 80 higher, so it slides
            // down into place.
            float targetY = mTitle_mc.y;
            mTitle_mc.y -= 80;
            FadeIn(mTitle_mc, 0.1f, delay, false, "linear");
            MoveTo(mTitle_mc, mTitle_mc.x, targetY, duration, delay, easing: "easeOutBounce");
            // The failed clip starts 0.2 seconds after the title and uses the same 0.5 second
            // bounce.
            delay += 0.2f;
            targetY = mFailed_mc.y;
            mFailed_mc.y -= 80;
            FadeIn(mFailed_mc, 0.1f, delay, false, "linear");
            MoveTo(mFailed_mc, mFailed_mc.x, targetY, duration, delay, easing: "easeOutBounce");

            // 少し時間を開けて、0.4秒下に移動しフェードアウトしてから終了する
            ReversiD.Utils.Timer.SetTimeout(2300, () =>
            {
                // The move takes 0.4 seconds while the fade takes 0.15, and completion is tied to
                // the fade, so Complete fires before the slide ends.
                MoveTo(this, x, y + 50, 0.4f, 0.0f, easing: "linear");
                FadeOut(this, 0.15f, 0f, false, "linear")
                    .OnComplete(() =>
                    {
                        Complete();
                    });
            }, "PowerUpViewLevelUpSkillFailed");
        }
        

        /// <summary>
        /// レイアウト
        /// </summary>
        protected override void Layout()
        {
            base.Layout();
            Rect contentRect = LayoutUtils.CalculateContentRect(0, 0);
            // A content width of 2048 gives a scale of 2, and a width of 1024 leaves the asset at
            // scale 1.
            float scale = contentRect.width / 1024;
            x = LayoutUtils.STAGE_W * 0.5f;
            y = LayoutUtils.STAGE_H * 0.78f;
            Scale(mAsset_mc, scale);
        }

        /// <summary>
        /// 表示オブジェクトを追加する
        /// </summary>
        private void AddChildren()
        {
            // スキル取得失敗テキスト
            AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpViewLevelUpSkillFailed"));
            // StartAnimation needs both clips, so these lookups must follow AddAsset.
            mTitle_mc = AsMovieClip(mAsset_mc, "title_mc");
            mFailed_mc = AsMovieClip(mAsset_mc, "failed_mc");
            mTitle_mc.visible = false;
            mFailed_mc.visible = false;
        }

        /// <summary>
        /// 演出終了リスナーに通知
        /// </summary>
        private void Complete()
        {
            // The callback is cleared right after it is called, so a second Complete does not
            // invoke it again.
            if (mAnimatedCallback != null)
            {
                mAnimatedCallback();
                mAnimatedCallback = null;
            }
        }
    }
}
