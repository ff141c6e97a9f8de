/*
 * Runs time-based interpolations of a float or a Vector3 through an eased curve and reports each
 * step to registered callbacks. A Tween is set up by a constructor or Create, given callbacks
 * through the chained On* methods, and then started with Play. Play registers it with one hidden
 * TweenEngine object, whose Unity Update advances every registered tween by the frame's delta
 * time. A tween that finishes or is stopped has its list slot set to null, and those slots are
 * removed about every five seconds. ToRoutine wraps a tween in a Routine2 that waits until it
 * stops playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public class Tween
    {
        System.Action action_start;
        System.Action action_complete;
        System.Action<float> action_update;
        System.Action<Vector3> action_updateV3;

        public float time;
        public float delay;

        /// <summary>
        /// Time spent in the eased phase, counted only once the delay has passed; it is compared
        /// with time to get progress.
        /// </summary>
        float t;
        /// <summary>
        /// Total time since the first engine update, including the delay; it is compared with
        /// delay.
        /// </summary>
        float t2;

        /// <summary>
        /// Maps progress 0..1 to an output value and passes it to the callback that fits the
        /// constructor used.
        /// </summary>
        System.Action<float> _Update;

        /// <summary>
        /// float,float
        /// </summary>
        public Tween(float from = 0, float to = 1, float time = 0.4f, float delay = 0, Easing easing = Easing.easeInOutExpo)
        {
            Initialize(time, delay);

            Func<float, float, float, float> e = EaseType.GetEasing(easing);
            float diff = to - from;
            // Only action_update is called here, so a float tween needs OnUpdate(Action<float>)
            // before it plays. Example: from 2, to 6, eased value 0.5 gives 2 + 0.5 × 4 = 4.
            _Update = (v) => action_update(from + e(0, 1, v) * diff);
        }

        /// <summary>
        /// v3,v3
        /// </summary>
        public Tween(Vector3 from, Vector3 to, float time = 0.4f, float delay = 0, Easing easing = Easing.easeInOutExpo)
        {
            Initialize(time, delay);

            Func<float, float, float, float> e = EaseType.GetEasing(easing);
            Vector3 diff = to - from;
            // Only action_updateV3 is called here, so this tween needs the Vector3 OnUpdate
            // overload.
            _Update = (v) => action_updateV3(from + e(0, 1, v) * diff);
        }


        public static Tween Create(float from = 0, float to = 1, float time = 0.4f, float delay = 0, Easing easing = Easing.easeInOutExpo)
        {
            return new Tween(from, to, time, delay, easing);
        }

        public static Tween TimeSlide(float time)
        {
            return new TimeSlide(time);
        }

        void Initialize(float time, float delay)
        {
            this.time = time;
            this.delay = delay;
        }

        public Tween OnUpdate(System.Action<float> a)
        {
            action_update = a;
            return this;
        }

        /// <summary>
        /// v3
        /// </summary>
        public Tween OnUpdate(System.Action<Vector3> a)
        {
            action_updateV3 = a;
            return this;
        }

        public Tween OnStart(System.Action a)
        {
            action_start = a;
            return this;
        }

        public Tween OnComplete(System.Action a)
        {
            action_complete = a;
            return this;
        }

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            // Play does not reset t or t2, so a stopped tween that is played again goes on from
            // the progress it had reached.
            TweenEngine.Instance.AddTween(this);
            IsPlaying = true;
        }


        public void Stop()
        {
            TweenEngine.Instance.MarkAsGarbage(this); // マネージャにゴミ箱捨ててこいと伝える
            IsPlaying = false;
        }

        public void Pause()
        {
            // Pause is the same as Stop; progress is kept only because Stop leaves t and t2 as
            // they are.
            Stop();
        }
        
        public static void GlobalPause()
        {
            // While this is set, the engine skips updates entirely, so frame time is not counted
            // and every tween freezes.
            TweenEngine.Instance.GlobalPause = true;
        }

        public static void GlobalResume()
        {
            TweenEngine.Instance.GlobalPause = false;
        }

        public Routine2 ToRoutine()
        {
            return new TweenRoutine2(this);
        }


        /// <summary>
        /// SingleTon的仕組み
        /// </summary>
        private class TweenEngine : MonoBehaviour
        {
            private static TweenEngine instance;

            /// <summary>
            /// DateTime ticks are 100 ns, so 50,000,000 ticks equal 5 s.
            /// </summary>
            private static readonly long GC_Interval = 50000000; // 5 連続の10の位を0が7つ、つまり5[s]おきにGCを入れる
            internal bool GlobalPause;

            private long nextGCTime;

            private List<Tween> tweens;

            static TweenEngine()
            {
                instance = new GameObject("_twnEngine_").AddComponent<TweenEngine>();
                instance.tweens = new List<Tween>();
            }

            internal static TweenEngine Instance
            {
                get
                {
                    return instance;
                }
            }

            void Awake()
            {
                // The static constructor's AddComponent runs Awake before instance is assigned, so
                // this check passes there and throws for any later copy.
                if (instance != null) throw new Exception("TweenEngine is a singleton");
                DontDestroyOnLoad(this);
            }

            void Update()
            {
                if (GlobalPause) return;

                // The count is read once, so tweens added by callbacks during this pass wait until
                // the next frame.
                int n = tweens.Count;
                if (n == 0) return;

                float dt = Time.deltaTime;
                for (int i = 0; i < n; i++)
                {
                    Tween tw = tweens[i];
                    if (tw == null) continue;
                    if (tw.Update(dt)) // 終了したらゴミとみなす
                    {
                        tw.IsPlaying = false;
                        // Slots are nulled rather than removed so that indices stay valid while
                        // the loop runs.
                        tweens[i] = null;
                    }
                }

                long now = DateTime.Now.Ticks;
                if (nextGCTime < now) // 大体 5 秒おきに GC を入れる
                {
                    nextGCTime = now + GC_Interval;
                    gcTweens();
                }
            }

            void OnApplicationQuit()
            {
                Destroy(gameObject);
                Destroy(this);
            }

            internal void AddTween(Tween tween)
            {
                // Duplicate adds are ignored. A tween whose slot was nulled no longer matches, so
                // it is appended again.
                if (tweens.Contains(tween)) return;
                tweens.Add(tween);
            }

            internal void MarkAsGarbage(Tween tween)
            {
                if (!tweens.Contains(tween)) return;
                int idx = tweens.IndexOf(tween);

                tweens[idx] = null;
            }

            private void gcTweens()
            {
                int n = tweens.Count;
                // Runs back to front so that RemoveAt does not shift entries that are still to be
                // checked.
                for (int i = n - 1; i >= 0; i--)
                {
                    Tween tw = tweens[i];
                    if (tw != null) continue;
                    tweens.RemoveAt(i);
                }
            }
        }

        private class TweenRoutine2 : Routine2
        {
            private Tween _tween;

            /// <summary>
            /// The iterator is lazy, so the tween only plays when the routine first advances.
            /// </summary>
            public TweenRoutine2(Tween tween) : base(DoTween(tween))
            {
                this._tween = tween;
            }

            private static IEnumerator DoTween(Tween tween)
            {
                tween.Play();
                while (tween.IsPlaying)
                {
                    yield return null;
                }
            }

            public override void Stop()
            {
                base.Stop();
                _tween.Stop();
            }
        }

        /// <summary>
        /// 内部アップデート
        /// </summary>
        internal bool Update(float delta)
        {
            t2 += delta;
            // Example: delay 0.1 with 0.016 s frames. No progress happens until t2 goes past 0.1.
            if (t2 <= delay) return false;

            // When t is still zero, the start callback fires and the value at progress 0 is sent
            // before any time is added.
            if (t == 0)
            {
                if (action_start != null) action_start();
                _Update(0);
            }

            t += delta;

            // Once time is passed, progress is clamped to exactly 1. Returning true tells the
            // engine to drop the tween.
            if (t > time)
            {
                _Update(1);
                if (action_complete != null) action_complete();

                return true;
            }

            // Example: time 0.4 and t 0.2 give progress 0.5, which is then eased.
            _Update(t / time);
            return false;
        }
    }
}
