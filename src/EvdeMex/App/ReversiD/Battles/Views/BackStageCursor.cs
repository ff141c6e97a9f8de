/*
 * Shows looping cursor animations in battle, drawn from a shared pool of four instances. Create
 * builds the pool on first use and shows a cursor after a delay. Reset, run when a cursor goes
 * back to the pool, stops its animation and removes it from the display list. DisposeAll returns
 * every cursor to the pool, while Destroy discards the pool so that the next Create builds a new
 * one.
 */
using System;
using System.Collections;
using pumpkin.display;
using pumpkin.events;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Battles.Presentations;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views {
    public class BackStageCursor : DisplayObjectContainer {
        static ObjectPool<BackStageCursor> pool;

        public static void Destroy() {
            if (pool != null) {
                pool.Destroy();
            }
            pool = null;
        }

        public static void Create(Vector2 loc, float delay, bool useOtherCam = false) {
            if (pool == null) {
                pool = new ObjectPool<BackStageCursor>(4, "bsCUrsor", _Create,
                    c => c.Reset(),
                    null,
                    c => c.Reset()
                );
                // Creating four instances and then returning them all leaves the pool holding four
                // idle cursors.
                while (pool.Count < 4) {
                    pool.New();
                }
                pool.ReturnAll();
            }

            UnityUtils.StartCoroutine(
                Routine2.Then(delay, Routine2.Func(() => {
                    var l = loc;
                    var use = useOtherCam;
                    // A cursor is taken from the pool only once the delay has passed.
                    var c = pool.New();
                    c.Show(l, use);
                }))
            );
        }

        static BackStageCursor _Create(int id) {
            var c = new BackStageCursor();
            c.name = "PieceCursor" + id;
            return c;
        }

        public static void DisposeAll() {
            if (pool == null) { return; }
            pool.ReturnAll();
        }


        MovieClip _mc;
        IEnumerator anim;

        BackStageCursor() {
            _mc = LinkageSWF.CreateMovieClip( LinkageSWF.BATTLE_PLAYER_UI, "cursor");
            addChild(_mc);
            _mc.mouseEnabled = _mc.mouseChildrenEnabled = false;
        }

        void Show(Vector2 loc, bool useOtherCam) {
            x = loc.x;
            y = loc.y;

            // If the front 2D camera exists, the cursor is scaled by fluidScale and placed on that
            // camera's stage; otherwise it goes on the overlay layer.
            if (useOtherCam && GameObject.Find("2D Camera Front") != null)
            {
                var mcCam = GameObject.Find("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
                scaleX = scaleY = UniSWFUtils.fluidScale;
                mcCam.stage.addChild(this);
            }
            else
            {
                UniSWFUtils.AddToDisplayList(this, true, Layer.OVERLAY);
            }
            // The loop coroutine is kept so that Reset can stop it.
            anim = UniSWFUtils.PlayLoop(_mc);
            UnityUtils.StartCoroutine(anim);
        }

        /// <summary>
        /// Passed as two of the pool's callbacks, so a cursor that goes back to the pool is stopped
        /// and detached from the display.
        /// </summary>
        void Reset() {
            UnityUtils.StopCoroutine(anim);
            anim = null;
            UniSWFUtils.RemoveFromDisplayList(this);
        }
    }
}
