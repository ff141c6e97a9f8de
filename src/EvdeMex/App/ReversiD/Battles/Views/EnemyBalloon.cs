/*
 * Shows an enemy's lines as a stack of speech balloons. AddBalloon builds a Balloon, indexes it by
 * how many balloons the container already holds, and records it with its show routine. Each show
 * tween redraws the whole stack through Layout. ShowNext puts a "next" marker under the current
 * balloon. WaitTap waits for a press, finishes that balloon and advances Current, so calls are
 * expected in the order AddBalloon, ShowNext, WaitTap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Common.Views;
using EvdeMex.App.ReversiD.Utils;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class EnemyBalloon : DisplayObjectContainer
    {
        /// <summary>
        /// Index of the balloon the player is reading; Layout, Latest and WaitTap all key off it,
        /// and only WaitTap advances it.
        /// </summary>
        private int Current;
        private MovieClip next;
        private DisplayObjectContainer container;
        private Dictionary<int, BalloonObject> balloons = new Dictionary<int, BalloonObject>();
        /// <summary>
        /// Set false by the mouse-down listener that WaitTap adds, and set back to true once
        /// WaitTap sees the tap.
        /// </summary>
        private bool waitingTap = true;

        public EnemyBalloon(MovieClip asset)
        {
            addChild(asset);
            width = Screen.width;
            height = Screen.height * 0.7f;
            y = 190 * UniSWFUtils.fluidScale;

            // Balloons go in their own container on the content layer, centred horizontally, while
            // the asset itself sits on the background layer.
            container = new DisplayObjectContainer();
            container.x = Screen.width/2;
            container.y = 222 * UniSWFUtils.fluidScale;
            UniSWFUtils.AddToDisplayList(container, true, Layer.CONTENT);

            next = asset.getChildByName<MovieClip>("next");
            ResetNext();
        }

        public static EnemyBalloon Create()
        {
            var instance = new EnemyBalloon(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "enemyBalloon"));
            UniSWFUtils.AddToDisplayList(instance, false, Layer.BACKGROUND);
            return instance;
        }

        private Balloon Latest
        {
            get { return UniSWFUtils.getAllChildren<Balloon>(container).FirstOrDefault(balloon => balloon.Index == Current); }
        }

        public IEnumerator AddBalloon(List<string> serif)
        {
            // The index is the child count before adding, so balloons are numbered 0, 1, 2... in
            // the order they are added.
            var balloon = Balloon.Create(serif, container.numChildren);
            balloon.alpha = 0;
            container.addChild(balloon);
            var routine = ShowBalloon(balloon);
            // If an index repeats, the first balloon and routine stay registered and the new one
            // is not tracked.
            if (!balloons.ContainsKey(balloon.Index))
            {
                balloons.Add(balloon.Index, new BalloonObject(balloon, routine));
            }
            return routine;
        }

        public IEnumerator ShowNext()
        {
            return Routine.Tween(
                Tween
                    .Create(0, 1, 0.4f, 0, Easing.easeInOutExpo)
                    .OnStart(() =>
                    {
                        next.gotoAndPlay(1);
                        next.x = 0;
                        // The marker is parented to the current balloon, 87 units below its
                        // bottom. At least one balloon with index Current must exist.
                        next.y = Latest.height + 87;
                        Latest.addChild(next);
                        next.visible = true;
                    })
                    .OnUpdate(v =>
                    {
                        next.alpha = v;
                    }));
        }

        public IEnumerator WaitTap()
        {
            // The loop below yields once per frame until a press on this object clears the flag.
            addEventListener(MouseEvent.MOUSE_DOWN, e => waitingTap = false);

            while (waitingTap)
            {
                yield return null;
            }

            waitingTap = true;
            removeAllEventListeners(MouseEvent.MOUSE_DOWN);
            ResetNext();
            // Stops the finished balloon's tween and forces its text to full visibility before
            // moving on.
            SkipBalloon(Current);
            Current++;
        }

        private void SkipBalloon(int index)
        {
            if (!balloons.ContainsKey(index))
            {
                return;
            }

            balloons[index].routine.Stop();
            balloons[index].Balloon.ShowTextImmidiately();
        }

        /// <summary>
        /// After this, the container and dictionary are null, so no other method may be called.
        /// </summary>
        public IEnumerator Dispose()
        {
            next.stop();
            UniSWFUtils.RemoveFromDisplayList(this);
            UniSWFUtils.RemoveFromDisplayList(container);
            container = null;
            balloons = null;
            yield return null;
        }

        private void ResetNext()
        {
            next.alpha = 0;
            next.visible = false;
        }

        private Routine ShowBalloon(Balloon balloon)
        {
            return Routine.Tween(
                Tween
                    .Create(0, 1, 0.4f, 0, Easing.easeOutBack)
                    .OnStart(() =>
                    {
                        AudioManager.PlayAudioEvent("sfx_sys006");
                        balloon.ShowTextImmidiately();
                    })
                    .OnUpdate(Layout));
        }

        /// <summary>
        /// v runs from 0 to 1 over the tween. The newest balloon (Current) is drawn at alpha v and
        /// each older one at v * 0.3. Each balloon slides from 20 units above its slot, and each
        /// older one goes below the last by its height plus 20. For example, heights 100 and 80
        /// give offsets 0 and 120. Every index from 0 to Current must have an entry.
        /// </summary>
        private void Layout(float v)
        {
            var offset = 0f;
            var isNewest = true;
            for (var i = Current; i >= 0; i--)
            {
                var b = balloons[i].Balloon;
                b.alpha = isNewest ? v : v * 0.3f;
                b.y = (1 - v)*-20 + offset;
                offset += balloons[i].originalHeight + 20;
                isNewest = false;
            }
        }

        private class BalloonObject
        {
            internal BalloonObject(Balloon balloon, Routine r)
            {
                Balloon = balloon;
                // The height is read once at construction, so children added later, such as the
                // next marker, do not change the spacing.
                originalHeight = balloon.height;
                routine = r;
            }

            internal Balloon Balloon { get; private set; }

            internal float originalHeight { get; private set; }

            internal Routine routine { get; private set; }
        }
    }

    class Balloon : DisplayObjectContainer
    {
        private readonly List<UnityTTFBitmapTextField> texts;

        public Balloon(MovieClip asset, List<string> serif, int index)
        {
            asset.y = 30;
            addChild(asset);
            Index = index;
            texts = CreateTF(serif);

            asset.mouseEnabled = false;
            asset.mouseChildrenEnabled = false;
        }

        public static Balloon Create(List<string> serif, int index)
        {
            var lineCount = serif.Count.ToString();
            // The movie clip is chosen by line count: two lines load "balloon2".
            return new Balloon(LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_UI, "balloon" + lineCount), serif, index);
        }

        internal int Index { get; private set; }

        private List<UnityTTFBitmapTextField> CreateTF(IEnumerable<string> serif)
        {
            var tfy = 138;
            // Select is lazy. ToList below runs it once, in order, so the fields land at y 138,
            // 198, 258 and so on.
            var tfList = serif.Select(s =>
            {
                var tf = ReversidText.CreateTF(FontFace.MODEMIN, 42, ReversidColor.SERIF_BLACK, TextFieldAlign.LEFT, 1, 2);
                tf.width = 850f;
                tf.height = 60;
                tf.x = -430f;
                tf.y = tfy;
                // Text starts hidden and flattened until ShowText or ShowTextImmidiately brings it
                // up.
                tf.alpha = 0;
                tf.scaleY = 0;
                tf.text = s;
                addChild(tf);
                tfy += 60;
                return tf;
            });

            return tfList.ToList();
        }

        internal IEnumerator ShowText()
        {
            // The pre-increment in the delay argument staggers the lines: 0, 0.2, 0.4 seconds.
            var delay = -0.2f;
            return Routine.Parallel(
                texts
                    .Select(tf => Routine.Tween(
                        Tween
                            .Create(0, 1, 0.4f, delay += 0.2f, Easing.easeInOutExpo)
                            .OnUpdate(v =>
                            {
                                tf.alpha = v;
                                tf.scaleY = v;
                            })))
                    .ToArray());
        }

        public void ShowTextImmidiately()
        {
            texts.ForEach(tf =>
            {
                tf.alpha = 1;
                tf.scaleY = 1;
            });
        }
    }
}
