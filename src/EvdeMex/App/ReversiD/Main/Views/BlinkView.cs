/*
 * Container that animates itself or a child clip through ENTER_FRAME listeners driven by real
 * time. It can pulse alpha or scale, step through a clip's frames and repeat a bounce-in. Destroy
 * and StopBlinkAlpha remove every ENTER_FRAME listener on this object, which also stops BlinkScale
 * and BounceScale. Listeners that BlinkFrame and LoopFrame add to target_mc are not removed by
 * them.
 */
using EvdeMex.App.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Views
{
    public class BlinkView : AppDisplayObjectContainer
    {
        public const float DEFAULT_BLINK_ALPHA_SPEED = 3f;

        public BlinkView()
        {
        }
        public BlinkView(MovieClip asset) : base(asset)
        {

        }

        /// <summary>
        /// Returns |cos(time × speed)| × distance + min, which ranges from min to min + distance
        /// and repeats every π/speed seconds. With the BlinkScale defaults it swings between 0.95
        /// and 1.25.
        /// </summary>
        public static float GetBlinkValue(float speed = DEFAULT_BLINK_ALPHA_SPEED, float min = default(float), float distance = 1f)
        {
            return (Mathf.Abs(Mathf.Cos(Time.realtimeSinceStartup * speed))) * distance + min;
        }

        #region Destroy
        public override void Destroy()
        {
            removeAllEventListeners(CEvent.ENTER_FRAME);
            base.Destroy();
        }
        #endregion

        #region BlinkAlpha
        /// <summary>
        /// Each call adds one more listener. Repeated calls stack until they are removed.
        /// </summary>
        public void BlinkAlpha(float speed = DEFAULT_BLINK_ALPHA_SPEED, float min = default(float), float distance = 1f)
        {
            addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
            {
                alpha = GetBlinkValue(speed, min, distance);
            });
        }

        public void StopBlinkAlpha()
        {
            removeAllEventListeners(CEvent.ENTER_FRAME);
            alpha = 1f;
        }
        #endregion

        #region BlinkFrame
        /// <summary>
        /// Maps the pulse onto the frame count. For example, with 4 frames a value of 0.5 gives
        /// frame 2.
        /// </summary>
        public void BlinkFrame(MovieClip target_mc)
        {
            int totalFrame = target_mc.totalFrames;

            // fix Dictionary<long, LayoutMomory> has no key. error
            if (totalFrame == 1)
            {
                return;
            }

            target_mc.addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
            {
                var index = GetBlinkValue(1f, 0, 1f) * totalFrame;
                target_mc.gotoAndStop((int)Math.Round(index));
            });
        }

        /// <summary>
        /// frameRateでtotalFrame分のフレームをループ再生する
        /// </summary>
        /// <param name="target_mc"></param>
        /// <param name="frameRate"></param>
        public void LoopFrame(MovieClip target_mc, int frameRate = 30)
        {
            int totalFrame = target_mc.totalFrames;

            // fix Dictionary<long, LayoutMomory> has no key. error
            if (totalFrame == 1)
            {
                return;
            }

            target_mc.addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
            {
                int index = Mathf.RoundToInt((Time.realtimeSinceStartup * frameRate) % totalFrame);
                target_mc.gotoAndStop(index);
            });
        }
        #endregion

        #region BlinkScale
        public void BlinkScale(float speed = DEFAULT_BLINK_ALPHA_SPEED, float min = 0.95f, float distance = 0.3f)
        {
            addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
            {
                float value = GetBlinkValue(speed, min, distance);
                Scale(this, value);
            });
        }
        #endregion

        /// <summary>
        /// Fires first after startTickSeconds and then every tickSeconds. Each time it jumps to
        /// scale from, fades in over 0.2 s and bounces to scale to over 0.45 s, calling callback
        /// when each bounce ends. It repeats until the ENTER_FRAME listeners are removed.
        /// </summary>
        public void BounceScale(Action callback = null, float startTickSeconds = 0.7f, float tickSeconds = 3f, float from = 2, float to = 1, bool useFade = true)
        {
            bool started = false;
            float prev = Time.realtimeSinceStartup;
            addEventListener(CEvent.ENTER_FRAME, (CEvent e) =>
            {
                float sec = started ? tickSeconds : startTickSeconds;
                if (Time.realtimeSinceStartup - prev > sec)
                {
                    started = true;
                    Scale(this, from);
                    FadeIn(this, 0.2f, highPriority: false, ease: "linear");
                    ScaleTo(this, to, 0.45f, highPriority: false, ease: "easeOutBounce")
                    .OnComplete(new TweenerObj.Callback(() =>
                   {
                       if (callback != null)
                       {
                           callback();
                       }
                   }));
                    prev = Time.realtimeSinceStartup;
                }
            });
        }
    }
}
