/*
 * Shows an overlay indicator built from the "thinking" clip of the PvP library, with a random
 * frame picked on its serif child. Create builds the static Instance and adds it to the overlay
 * layer. Show fades it in with a short drop and starts two endless loops: one pulses the serif's
 * alpha, and one shifts y by 7 and back every 152 frames. The Value setter maps its input onto
 * three asset frames and blink steps, and a value of 0 stops the pulse. Reset hides the display
 * and stops both loops.
 */
using System.Collections;
using pumpkin.swf;
using UnityEngine;
using EvdeMex.App.ReversiD.Common.Essentials;
using System;
using System.Collections.Generic;
using EvdeMex.App.ReversiD.Utils;
using EvdeMex.App.ReversiD.Assets;
using pumpkin.display;
using pumpkin.events;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class ThinkingDisplay : DisplayObjectContainer
    {
        private readonly MovieClip _asset;
        private MovieClip serif;
        public ThinkingDisplay(MovieClip asset)
        {
            _asset = asset;
            addChild(asset);
            // initY is the resting y, scaled by fluidScale; Show and Jump move the display
            // relative to it.
            initY = 190 * UniSWFUtils.fluidScale;
            // x is 89% of the screen width and is not scaled.
            x = Screen.width * .89f;
            y = initY;
            Reset();
        }

        public static  ThinkingDisplay Create()
        {
            // Each call replaces Instance with a new display; earlier displays are not removed
            // here.
            Instance = new ThinkingDisplay(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP, "thinking"));
            UniSWFUtils.AddToDisplayList(Instance, true, Layer.OVERLAY);
            return Instance;
        }

        public       void Reset()
        {
            visible = false;
            alpha = 0;
            _asset.gotoAndStop(1);
            SetSerif();
            StopBlink();
        }

        private void SetSerif()
        {
            // Looked up again after every gotoAndStop on the asset, so serif refers to the child
            // on the current frame.
            serif = _asset.getChildByName<MovieClip>("serif");
            // Random.value lies in [0, 1], so the frame index runs from 0 to totalFrames. With 4
            // frames, for example, 0.6 gives 2.
            serif.gotoAndStop(Mathf.FloorToInt(UnityEngine.Random.value * serif.totalFrames));
        }

        public       float Value
        {
            set
            {
                var crnt = _asset.currentFrame;
                // Below 0.4 gives frame 3, below 0.6 gives frame 2, anything else gives frame 1.
                // For example, 0.5 selects frame 2 with a blink step of 0.05.
                var next = value < 0.4f ? 3 : value < 0.6f ? 2 : 1;
                // The serif is re-rolled only when the frame actually changes.
                if (crnt != next)
                {
                    _asset.gotoAndStop(next);
                    SetSerif();
                }
                blinkSpeed = next == 3 ? 0.1f : (next == 2 ? 0.05f : 0.03f);
                // Only a value equal to 0, as judged by IsEqualsFloat, stops the pulse and leaves
                // the serif fully opaque; later non-zero values do not restart it.
                if (value.IsEqualsFloat(0))
                {
                    StopBlink();
                    serif.alpha = 1;
                }
            }
        }

        private void StopBlink()
        {
            if (blink != null) blink.Stop();
            blink = null;
        }

        public       void Show()
        {
            visible = true;
            Tween.Create(0, 1, 0.4f, 0, Easing.easeOutBack)
                 .OnUpdate(delegate(float v)
                 {
                     alpha = v;
                     y = (1 - v) * -30 + initY;
                 })
                 .Play();
            // Both loops are wrapped in one Routine, so StopBlink ends them together.
            blink = Routine.Parallel(Blink(), Jump());
            UnityUtils.StartCoroutine(blink);
        }

        private Routine blink;

        private IEnumerator Blink()
        {
            float t = 0;
            float n;
            float blinkSpeed;
            while (true)
            {
                // The step is read from the field every frame, so a new Value changes the pulse
                // speed at once.
                t += blinkSpeed = this.blinkSpeed;

                n = Mathf.Sin(t);

                if (serif != null)
                {
                    // Maps n from [-1, 1] to an alpha in [0.2, 1.0]. For example, n = 0 gives 0.6.
                    serif.alpha = (n * .8f + .8f) / 2f + 0.2f;
                }
                yield return null;
            }
        }

        float blinkSpeed;

        private IEnumerator Jump()
        {
            int t = 0;
            while (true)
            {
                // t is compared before it is incremented, so the jump fires when t reaches 151 and
                // then restarts from 0, once every 152 frames.
                if (t++ > 150)
                {
                    t = 0;
                    UnityUtils.StartCoroutine(
                        Routine.SerialTween(new Tween[]
                        {
                            Tween.Create(0, 1, 0.2f, 0, Easing.easeInExpo)
                                 .OnUpdate(delegate(float v) { y = initY + v * 7; }),
                            Tween.Create(1, 0, 0.4f, 0, Easing.easeOutExpo)
                                 .OnUpdate(delegate(float v) { y = initY + v * 7; })
                        }));
                }

                yield return null;
            }
        }

        public static ThinkingDisplay Instance { get; private set; }

        private float initY;
    }
}
