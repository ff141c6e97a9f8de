// Stand-in for the DOTween library (not its code): DOTween.To/ToAlpha/Sequence/KillAll, Tween, Tweener, Sequence,
// Ease and the chained settings the game calls. Tweens run over the Unity stand-in's frames (HostLoop.FrameUpdate):
// after their delay they read their start value, then each frame set their target's value along the ease and
// call OnStart, OnUpdate and OnComplete.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Unlike DOTween's Ease, this enum has no Flash, InFlash, OutFlash or InOutFlash.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce,
    }

    public static class DOTween
    {
        // The ease a tween has when none is set.
        internal const Ease defaultEaseType = Ease.OutQuad;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(() => getter(), v => setter(v), endValue, duration,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        // Tweens only the alpha of a colour.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(() => getter().a, v => { Color c = getter(); c.a = v; setter(c); }, endValue, duration,
                (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        // Kills every running tween; with complete, each is first brought to its end (its OnComplete called).
        public static int KillAll(bool complete = false)
        {
            return TweenManager.KillAll(complete);
        }
    }

    // The running tweens, advanced once a frame by the Unity stand-in's loop.
    internal static class TweenManager
    {
        private static readonly List<Tween> sActive = new List<Tween>();
        private static bool sHooked;

        internal static void Add(Tween t)
        {
            if (!sHooked)
            {
                sHooked = true;
                HostLoop.FrameUpdate += Update;
            }
            sActive.Add(t);
        }

        internal static void Remove(Tween t)
        {
            sActive.Remove(t);
        }

        private static void Update()
        {
            foreach (var t in sActive.ToArray())
            {
                if (!t.mKilled && t.mSequence == null)
                    t.Advance(t.mIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            sActive.RemoveAll(t => t.mKilled);
        }

        internal static int KillAll(bool complete)
        {
            var all = sActive.ToArray();
            int n = 0;
            foreach (var t in all)
            {
                if (t.mKilled || t.mSequence != null) continue;
                t.Kill(complete);
                n++;
            }
            sActive.RemoveAll(t => t.mKilled);
            return n;
        }
    }

    public abstract class Tween
    {
        internal float mDuration;
        internal float mDelay;
        internal int mLoops = 1;
        internal Ease mEase = DOTween.defaultEaseType;
        internal bool mIndependentUpdate;
        internal bool mRelative;
        internal bool mKilled;
        internal bool mStarted;
        internal Sequence mSequence;

        private float mDelayElapsed;
        private float mElapsed;
        private int mCompletedLoops;

        internal TweenCallback mOnStart, mOnUpdate, mOnComplete;

        public void Kill(bool complete = false)
        {
            if (mKilled) return;
            if (complete)
            {
                if (!mStarted) Begin();
                Evaluate(mDuration);
                mKilled = true;
                if (mOnComplete != null) mOnComplete();
            }
            mKilled = true;
            TweenManager.Remove(this);
        }

        // Reads the start values (first time the tween runs, after its delay).
        internal abstract void Startup();

        // Sets the target as it is at this time of one loop (0..duration).
        internal abstract void Evaluate(float time);

        internal void Begin()
        {
            mStarted = true;
            Startup();
            if (mOnStart != null) mOnStart();
        }

        internal void Advance(float dt)
        {
            if (mKilled) return;
            if (mDelayElapsed < mDelay)
            {
                mDelayElapsed += dt;
                if (mDelayElapsed < mDelay) return;
                dt = mDelayElapsed - mDelay;
            }
            if (!mStarted) Begin();
            if (mKilled) return;
            mElapsed += dt;
            while (mElapsed >= mDuration)
            {
                mCompletedLoops++;
                if (mLoops >= 0 && mCompletedLoops >= mLoops)
                {
                    Evaluate(mDuration);
                    if (mOnUpdate != null) mOnUpdate();
                    mKilled = true;
                    if (mOnComplete != null) mOnComplete();
                    TweenManager.Remove(this);
                    return;
                }
                if (mDuration <= 0f) { mElapsed = 0f; break; }
                mElapsed -= mDuration;
                Evaluate(mDuration);
                Rewind();
            }
            Evaluate(mElapsed);
            if (mOnUpdate != null) mOnUpdate();
        }

        // A new loop starts (Restart loops): the target goes back to its start.
        internal virtual void Rewind() { Evaluate(0f); }

        internal static float EaseValue(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
            const float pi = (float)Math.PI;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * pi / 2f);
                case Ease.OutSine: return (float)Math.Sin(t * pi / 2f);
                case Ease.InOutSine: return -((float)Math.Cos(pi * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.Unset:
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - (float)Math.Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1f - (float)Math.Pow(1f - t, 4);
                case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: return 1f - (float)Math.Pow(1f - t, 5);
                case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 5) / 2f;
                case Ease.InExpo: return (float)Math.Pow(2, 10f * t - 10f);
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10f * t);
                case Ease.InOutExpo: return t < 0.5f ? (float)Math.Pow(2, 20f * t - 10f) / 2f : (2f - (float)Math.Pow(2, -20f * t + 10f)) / 2f;
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - (float)Math.Pow(-2f * t + 2f, 2)) + 1f) / 2f;
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1f + c3 * (float)Math.Pow(t - 1f, 3) + c1 * (float)Math.Pow(t - 1f, 2);
                case Ease.InOutBack:
                    return t < 0.5f ? ((float)Math.Pow(2f * t, 2) * ((c2 + 1f) * 2f * t - c2)) / 2f
                                    : ((float)Math.Pow(2f * t - 2f, 2) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
                case Ease.InElastic: return -(float)Math.Pow(2, 10f * t - 10f) * (float)Math.Sin((t * 10f - 10.75f) * (2f * pi / 3f));
                case Ease.OutElastic: return (float)Math.Pow(2, -10f * t) * (float)Math.Sin((t * 10f - 0.75f) * (2f * pi / 3f)) + 1f;
                case Ease.InOutElastic:
                    return t < 0.5f ? -((float)Math.Pow(2, 20f * t - 10f) * (float)Math.Sin((20f * t - 11.125f) * (2f * pi / 4.5f))) / 2f
                                    : ((float)Math.Pow(2, -20f * t + 10f) * (float)Math.Sin((20f * t - 11.125f) * (2f * pi / 4.5f))) / 2f + 1f;
                case Ease.InBounce: return 1f - BounceOut(1f - t);
                case Ease.OutBounce: return BounceOut(t);
                case Ease.InOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            }
            return t;
        }

        private static float BounceOut(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1f / d1) return n1 * t * t;
            if (t < 2f / d1) { t -= 1.5f / d1; return n1 * t * t + 0.75f; }
            if (t < 2.5f / d1) { t -= 2.25f / d1; return n1 * t * t + 0.9375f; }
            t -= 2.625f / d1;
            return n1 * t * t + 0.984375f;
        }
    }

    // A tween that moves one value of a target from its start to an end value.
    public abstract class Tweener : Tween
    {
        internal bool mFrom;

        // Swaps start and end: the target jumps to the given value now and tweens back to where it was.
        internal abstract void MakeFrom();
    }

    internal class ValueTweener<T> : Tweener
    {
        private readonly Func<T> mGetter;
        private readonly Action<T> mSetter;
        private readonly Func<T, T, float, T> mLerp;
        private readonly Func<T, T, T> mAdd;
        private T mChange;
        private T mStart, mEnd;

        internal ValueTweener(Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            mGetter = getter;
            mSetter = setter;
            mChange = endValue;
            mDuration = duration < 0f ? 0f : duration;
            mLerp = lerp;
            mAdd = add;
            TweenManager.Add(this);
        }

        internal override void MakeFrom()
        {
            if (mFrom) return;
            mFrom = true;
            T current = mGetter();
            T from = mRelative ? mAdd(current, mChange) : mChange;
            mStart = from;
            mEnd = current;
            mSetter(from);
        }

        internal override void Startup()
        {
            if (mFrom) return;
            mStart = mGetter();
            mEnd = mRelative ? mAdd(mStart, mChange) : mChange;
        }

        internal override void Evaluate(float time)
        {
            float t = mDuration <= 0f ? 1f : EaseValue(mEase, time / mDuration);
            mSetter(mLerp(mStart, mEnd, t));
        }
    }

    // A random shake of a value around its start, ending back at the start.
    internal class ShakeTweener : Tweener
    {
        private readonly Func<Vector3> mGetter;
        private readonly Action<Vector3> mSetter;
        private readonly Vector3 mStrength;
        private readonly int mVibrato;
        private readonly float mRandomness;
        private readonly bool mFadeOut;
        private readonly System.Random mRandom = new System.Random();
        private Vector3 mStart;
        private Vector3[] mPoints;

        internal ShakeTweener(Func<Vector3> getter, Action<Vector3> setter, float duration, Vector3 strength,
            int vibrato, float randomness, bool fadeOut)
        {
            mGetter = getter;
            mSetter = setter;
            mDuration = duration < 0f ? 0f : duration;
            mStrength = strength;
            mVibrato = vibrato < 1 ? 1 : vibrato;
            mRandomness = randomness;
            mFadeOut = fadeOut;
            mEase = Ease.Linear;
            TweenManager.Add(this);
        }

        internal override void MakeFrom() { mFrom = true; }

        internal override void Startup()
        {
            mStart = mGetter();
            // vibrato shakes a second: one random offset each, shrinking when fadeOut.
            int count = Math.Max(2, (int)(mVibrato * mDuration) + 1);
            mPoints = new Vector3[count + 1];
            float angle = (float)(mRandom.NextDouble() * 360.0);
            for (int i = 0; i < count; i++)
            {
                float fade = mFadeOut ? 1f - (float)i / count : 1f;
                angle = angle - 180f + (float)((mRandom.NextDouble() * 2.0 - 1.0) * mRandomness);
                float rad = angle * (float)Math.PI / 180f;
                mPoints[i] = new Vector3(mStrength.x * (float)Math.Cos(rad) * fade,
                    mStrength.y * (float)Math.Sin(rad) * fade,
                    mStrength.z * (float)Math.Cos(rad) * fade);
            }
            mPoints[count] = Vector3.zero;
        }

        internal override void Evaluate(float time)
        {
            if (mDuration <= 0f || time >= mDuration) { mSetter(mStart); return; }
            float pos = EaseValue(mEase, time / mDuration) * (mPoints.Length - 1);
            int i = (int)pos;
            Vector3 offset = Vector3.LerpUnclamped(mPoints[i], mPoints[Math.Min(i + 1, mPoints.Length - 1)], pos - i);
            mSetter(mStart + offset);
        }
    }

    // Tweens placed on one timeline: Append puts one after the last, Join beside the last appended.
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float Start;
            public Tween Tween;
            public bool Done;
        }

        private readonly List<Item> mItems = new List<Item>();
        private float mLastAppendStart;

        internal Sequence() { mEase = Ease.Linear; }

        private static float FullDuration(Tween t)
        {
            return t.mDelay + t.mDuration * (t.mLoops > 1 ? t.mLoops : 1);
        }

        /// <summary>
        /// Unlike DOTween, which refuses with an error a tween already nested in another sequence,
        /// this adds it with no check. One tween can therefore sit in the item lists of two
        /// sequences.
        /// </summary>
        internal void Insert(float position, Tween t)
        {
            if (t == null) return;
            t.mSequence = this;
            TweenManager.Remove(t);
            mItems.Add(new Item { Start = position, Tween = t });
            mDuration = Math.Max(mDuration, position + FullDuration(t));
        }

        internal void AppendTween(Tween t)
        {
            mLastAppendStart = mDuration;
            Insert(mDuration, t);
        }

        internal void JoinTween(Tween t)
        {
            Insert(mLastAppendStart, t);
        }

        internal void AppendGap(float interval)
        {
            mLastAppendStart = mDuration;
            mDuration += interval;
        }

        internal override void Startup() { }

        /// <summary>
        /// mEase is set to Linear but never read here, so SetEase on a sequence changes nothing in
        /// this stub. DOTween, by contrast, eases the whole sequence timeline.
        /// </summary>
        internal override void Evaluate(float time)
        {
            foreach (var item in mItems)
            {
                Tween t = item.Tween;
                float local = time - item.Start - t.mDelay;
                if (local < 0f || t.mKilled) continue;
                if (!t.mStarted) t.Begin();
                float one = t.mDuration;
                float inLoop = local;
                int loops = t.mLoops > 1 ? t.mLoops : 1;
                if (one > 0f && local < one * loops) inLoop = local % one;
                else inLoop = one;
                t.Evaluate(inLoop);
                if (t.mOnUpdate != null) t.mOnUpdate();
                if (!item.Done && local >= one * loops)
                {
                    item.Done = true;
                    if (t.mOnComplete != null) t.mOnComplete();
                }
            }
        }

        internal override void Rewind()
        {
            for (int i = mItems.Count - 1; i >= 0; i--)
            {
                var item = mItems[i];
                if (item.Tween.mStarted) item.Tween.Evaluate(0f);
                item.Done = false;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.mEase = ease;
            return t;
        }

        // isIndependentUpdate: the tween runs on unscaled time (goes on while Time.timeScale is 0).
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.mIndependentUpdate = isIndependentUpdate;
            return t;
        }

        // loops: how many times it plays (-1 for ever), each time from its start.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.mLoops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.mDelay = delay;
            return t;
        }

        // The end value is taken as an offset from the start value.
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.mRelative = isRelative;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.mOnStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.mOnUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.mOnComplete = action;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.MakeFrom();
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            s.AppendTween(t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            s.JoinTween(t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.AppendGap(interval);
            return s;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.position, v => target.position = Snap(v, snapping), endValue, duration,
                Vector3.LerpUnclamped, (a, b) => a + b);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<float>(() => target.localPosition.y,
                v => { Vector3 p = target.localPosition; p.y = snapping ? (float)Math.Round(v) : v; target.localPosition = p; },
                endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return new ShakeTweener(() => target.position, v => target.position = Snap(v, snapping), duration, strength,
                vibrato, randomness, fadeOut);
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            if (!snapping) return v;
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }
    }
}
