/*
 * Shows a pointing hand that bobs and a light that pulses behind it. The constructor finds the
 * "hand" and "light" children and sets the pointing direction. It also creates both looping
 * enumerators once, so StopMotion can halt the same instances that StartMotion ran. Create places
 * the view on the stage of the "2D Camera Front" camera when that object exists, and otherwise on
 * the overlay layer. Show makes the view visible, starts both loops and fades in. Remove fades
 * out, and then Destroy stops the loops and detaches the view.
 */
using System.Collections;

using pumpkin.display;

using UnityEngine;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
    public class HandCursor : DisplayObjectContainer
    {
		internal MovieClip asset;
        MovieClip hand;
        MovieClip light;

        IEnumerator handMotion;
        IEnumerator lightMotion;
        /// <summary>
        /// This is static, so it is shared by every cursor. It stays set once any Create has found
        /// the front camera, and Destroy picks the parent it removes from by this field.
        /// </summary>
        static MovieClipOverlayCameraBehaviour front2D;

        /// <summary>
        /// This is the hand's rest y. Every bob position and SetOffset value is added to it.
        /// </summary>
        float handBaseY;
        float offset;
        /// <summary>
        /// This is the direction sign of the bob: +1 for the up frame and -1 for the down frame.
        /// </summary>
        float force = 1;
        bool isUp;

        private HandCursor(MovieClip asset, bool isUp)
        {
            this.asset = asset;

            hand  = asset.getChildByName("hand") as MovieClip;
            light = asset.getChildByName("light") as MovieClip;

            addChild(asset);

            this.isUp = isUp;
            if (isUp)
            {
                hand.gotoAndStop("up");
                force = 1;
            }
            else
            {
                hand.gotoAndStop("down");
                force = -1;
            }
            handBaseY = hand.y;
            handMotion = HandMotion();
            lightMotion = LightMotion();
            visible = false;
        }

        public static HandCursor Create(bool isUp = true)
        {
            var view = new HandCursor(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "handCursor"), isUp);

            var cameraGameObject = GameObject.Find("2D Camera Front");
            if (cameraGameObject != null)
            {
                front2D = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
                // On this path UniSWFUtils is bypassed, so the view is scaled by fluidScale here.
                // It is then inserted at index 0, beneath the stage's existing children.
                view.scaleX = view.scaleY = UniSWFUtils.fluidScale;
                front2D.stage.addChildAt(view, 0);
            }
            else
            {
                UniSWFUtils.AddToDisplayList(view, true, Layer.OVERLAY);
            }

            return view;
        }

        public void SetOffset(float value)
        {
            // The value is mirrored for a downward cursor; SetOffset(10) gives an offset of 10
            // when pointing up and -10 when pointing down.
            this.offset = isUp ? value : -value;
        }

        public IEnumerator Show()
        {
            return Routine2.Serial(
                Routine2.Func(() => 
                {
                    visible = true;              
                    alpha = 0;
                }),
                Routine2.Func(StartMotion),
                Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => 
                {
                    alpha = v;
                }).ToRoutine()
            );
        }

        public IEnumerator Remove()
        {
            return Routine2.Serial(
                Tween.Create(1, 0, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => 
                {
                    alpha = v;
                }).ToRoutine(),
                Routine2.Func(Destroy)
            );
        }

        /// <summary>
        /// Only the hand is hidden. The light keeps pulsing, which is how HowToMessage uses the
        /// cursor as a plain marker.
        /// </summary>
        public void HideHand()
        {
            hand.visible = false;
        }

        private void StartMotion()
        {
            UnityUtils.StartCoroutine(handMotion);
            UnityUtils.StartCoroutine(lightMotion);
        }

        private void StopMotion()
        {
            UnityUtils.StopCoroutine(handMotion);
            UnityUtils.StopCoroutine(lightMotion);
        }

        IEnumerator HandMotion()
        {
            var waitForOneSecond = new WaitForSeconds(1);
            while(true) 
            {
                // Each pass starts a separate 1 s bob: v goes from 2 to 0 in 0.5 s and back to 2
                // in 0.5 s. With force 1, hand.y moves from base + offset + 20 down to base +
                // offset and back. The 1 s wait lines each new bob up with the end of the last
                // one. Stopping handMotion stops new bobs, but one already started runs to its
                // end.
                UnityUtils.StartCoroutine(Routine2.Serial
                (
                    Tween.Create(2, 0, 0.5f, 0, Easing.easeInExpo).OnUpdate( v => 
                    {
                        hand.y = handBaseY + offset + v * 10 * force;
                    }).ToRoutine(),
                    Tween.Create(0, 2, 0.5f, 0, Easing.easeOutExpo).OnUpdate( v => 
                    {
                        hand.y = handBaseY + offset + v * 10 * force;
                    }).ToRoutine()
                ));
                yield return waitForOneSecond;
            }
        }

        IEnumerator LightMotion()
        {
            // The light starts out invisible, so nothing shows during the first 0.6 s wait.
            light.alpha = 0;
            var waitForOneSecond = new WaitForSeconds(1);
            while(true)
            {
                // Each cycle waits 0.6 s and resets the scale to 1. It then fades the alpha from 1
                // to 0 over 0.8 s while the scale grows from 1 to 1.3 over 0.4 s. A cycle ends at
                // 1.4 s, and the next one started at 1 s only changes the light at 1.6 s, so the
                // cycles never overlap.
                UnityUtils.StartCoroutine(Routine2.Serial
                (
                    Routine2.Wait(0.6f),
                    Routine2.Func(() => {light.scaleX = light.scaleY = 1;}),
                    Routine2.Parallel
                    (
                        Tween.Create(1, 0, 0.8f, 0, Easing.easeOutQuad).OnUpdate( v => 
                        {
                            light.alpha = v;
                        }).ToRoutine(),
                        Tween.Create(1, 1.3f, 0.4f, 0, Easing.easeOutQuad).OnUpdate( v => 
                        {
                            light.scaleX = light.scaleY = v;
                        }).ToRoutine()
                    )
                ));
                yield return waitForOneSecond;
            }
        }

        public void Destroy()
        {
            // The loops are stopped first, so they do not keep moving a detached clip.
            StopMotion();
            if (front2D != null)
            {
                front2D.stage.removeChild(this);
            }
            else
            {
                UniSWFUtils.RemoveFromDisplayList(this);
            }
        }
    }
}
