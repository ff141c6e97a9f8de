/*
 * Shows a tutorial message, using the "_bitmap/" + messageID frame of the "message" clip. Unlike
 * the other views, Create adds it through Overlay2DCamera to the STAGE layer. Show plays a sound
 * and fades the message in over 0.2 s while it drops from y = -20 to 0 over 0.6 s. AddPointer can
 * attach a HandCursor with its hand hidden near the bottom-right corner of the message. Destroy
 * detaches the message and destroys that cursor too.
 */
using System;
using System.Collections;

using pumpkin.display;

using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Utils;

using UnityEngine;

namespace EvdeMex.App.ReversiD.Tutorial.Views
{
    public class HowToMessage : DisplayObjectContainer
    {
		internal MovieClip asset;
        private HowToMessage(MovieClip mc, string messageID)
        {
            asset = mc;
            asset.gotoAndStop("_bitmap/" + messageID);
            addChild(asset);
            visible = false;
        }

        private HandCursor pointer;

        public static HowToMessage Create(string messageID) 
        {
            var view = new HowToMessage(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_FIRSTPLAY, "message"), messageID);
            Overlay2DCamera.AddToDisplayList(view, true, Layer.STAGE);
            return view;
        }

        public IEnumerator Show()
        {
            return Routine2.Serial(
                Routine2.Func(() => 
                {
                    visible = true;
                    alpha = 0;  
                    asset.y = -20;
                }),
                Routine2.Parallel(
                    Routine2.Func(() => AudioManager.PlayAudioEvent("sfx_sys006")),
                    Tween.Create(0, 1, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => 
                    {
                        alpha = v;
                    }).ToRoutine(),
                    Tween.Create(0, 1, 0.6f, 0, Easing.easeOutQuad).OnUpdate(v => 
                    {
                        // At v = 0, y is -20; at v = 0.5 it is -10; at v = 1 it is 0.
                        asset.y = -20 * (1 - v);
                    }).ToRoutine()
                )
            );
        }

        public void AddPointer(Vector2 pointerOffset)
        {
            var c = new DisplayObjectContainer();
            // The cursor is placed inside a container of its own, so the 0.4 scale and the
            // position apply around it. Its own scale is reset to 1, which undoes the fluidScale
            // that Create may have applied.
            pointer = HandCursor.Create();
            pointer.HideHand();
            c.addChild(pointer);
            addChild(c);
            var bounds = asset.getBounds(this);
            // The position is measured from the bottom-right corner of the message bounds in this
            // view's coordinates, moved in by 20 and up by 62 and then shifted by the caller's
            // offset. For bounds x = 0 and width = 300 with offset.x = 0, c.x is 280.
            c.x = bounds.x + bounds.width - 20 + pointerOffset.x;
            c.y = bounds.y + bounds.height - 62 + pointerOffset.y;
            pointer.scaleX = pointer.scaleY = 1;
            c.scaleX = c.scaleY = 0.4f;
            // The cursor fades in and starts pulsing at once, separately from the message's own
            // Show.
            UnityUtils.StartCoroutine(pointer.Show());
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

        public void Destroy()
        {
            UniSWFUtils.RemoveFromDisplayList(this);
            // This stops the cursor's looping motion coroutines, which keep running otherwise.
            if (pointer != null) pointer.Destroy();
        }
    }
}
