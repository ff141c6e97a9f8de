/*
 * Wraps an IEnumerator as a routine that is advanced by repeated MoveNext calls and can be
 * combined into trees. Each Routine2 steps one child enumerator. When the child ends, throws or is
 * stopped, the routine drops it and stays finished. Static factories build leaf routines for
 * actions, real-time waits and single frames, and build RoutineGroup instances for serial and
 * parallel runs. InTime tells an enclosing serial group whether to hold later siblings back, and
 * EndTime uses it to release them after a time limit while this routine keeps running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Utils
{
    public class Routine2 : IEnumerator
    {
        #region properties
        /// <summary>
        /// The wrapped enumerator. It is set to null when it finishes or the routine stops, which
        /// is what IsEmpty reports.
        /// </summary>
        protected IEnumerator _child;
        /// <summary>
        /// Null until EndTime is called. After that it is true until the timer fires and false
        /// afterwards, overriding the normal InTime answer.
        /// </summary>
        protected bool? _inTime;

        public string Name { get; set; }
        /// <summary>
        /// Starts true; once it is false, MoveNext returns false on every later call.
        /// </summary>
        protected bool _isRunning = true;
        /// <summary>
        /// When set, an exception from the child is passed here after Stop instead of being
        /// rethrown.
        /// </summary>
        public Action<Exception> ErrorHandler { protected get; set; }
        #endregion

        #region instantiate
        public Routine2()
        {
        }

        public Routine2(IEnumerator i)
        {
            _child = i;
        }
        
        public static Routine2 FromEnumerator(IEnumerator i)
        {
            return new Routine2(i);
        }

        //this will be called instead of EmptyRoutine2
        //as we want to shortcut if there being no routine
        public static Routine2 Empty()
        {
            return new EmptyRoutine();
        }

        /// <summary>
        /// Wrap up a single action in a IEnumerator (that will yield return null once)
        /// </summary>
        public static Routine2 Func(Action f)
        {
            // The action runs during the first MoveNext, which then returns false because ExecFunc
            // ends without yielding; a null action is skipped.
            return new Routine2(ExecFunc(f));
        }

        private static IEnumerator ExecFunc(Action f)
        {
            if (f != null)
            {
                f();
            }
            yield break;
        }

        /// <summary>
        /// Wait the given amount of time - no matter how fast or slow the game is flowing
        /// </summary>
        public static Routine2 Wait(float time)
        {
            return new Routine2(CheckTime(time));
        }

        private static IEnumerator CheckTime(float time)
        {
            // The end time is fixed when the first MoveNext runs, not when Wait is called. It uses
            // real time, so time scaling does not stretch it.
            var endTime = Time.realtimeSinceStartup + time;
            while (Time.realtimeSinceStartup < endTime)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Wait for one frame - will lowly sleep one frame for each call
        /// </summary>
        public static Routine2 WaitOneFrame()
        {
            return Routine2.FromEnumerator(SpendOneFrame());
        }

        private static IEnumerator SpendOneFrame()
        {
            // The first MoveNext yields once and returns true; the second returns false.
            yield return null;
        }

        /// <summary>
        /// effector用
        /// 特定の時間から再生開始したい時使う
        /// </summary>
        public static Routine2 Then(float delay, params IEnumerator[] e)
        {
            // The wait comes first in a serial group, so the given routines start only after delay
            // seconds, in the order given.
            var group = Serial(Wait(delay));
            foreach (IEnumerator i in e)
            {
                group.Add(i);
            }
            return group;
        }

        /// <summary>
        /// 直列実行される現在時刻基準のIEnumerator generator
        /// </summary>
        public static Routine2 Serial(IEnumerable<IEnumerator> routines)
        {
            return Routine2.Serial(routines.ToArray());
        }

        /// <summary>
        /// 直列実行される現在時刻基準のIEnumerator generator
        /// </summary>
        public static Routine2 Serial(params IEnumerator[] routines)
        {
            return new RoutineGroup(routines) { isSerial = true };
        }

        /// <summary>
        /// 並列実行される現在時刻基準のIEnumerator generator
        /// </summary>
        public static Routine2 Parallel(IEnumerable<IEnumerator> routines)
        {
            return Routine2.Parallel(routines.ToArray());
        }

        /// <summary>
        /// 並列実行される現在時刻基準のIEnumerator generator
        /// </summary>
        public static Routine2 Parallel(params IEnumerator[] routines)
        {
            return new RoutineGroup(routines);
        }

        /// <summary>
        /// 実行するまで要素をならべることができる並列実行
        /// </summary>
        public static Routine2 Lazy(Func<IEnumerator> lazyFactory)
        {
            // lazyFactory is not called when Lazy runs. The Func step calls it during the first
            // MoveNext and adds the result to the still-empty parallel group. The serial group
            // then steps that group in the same call, since the finished Func step no longer holds
            // it back.
            var lazy = Parallel();
            return Serial(
                Func(() => lazy.Add(lazyFactory())),
                lazy
            );
        }

        public static Routine2 Log(string log)
        {
            return Routine2.Func(delegate ()
            {
            });
        }

        public static Routine2 LogWarning(string log)
        {
            return Routine2.Func(delegate ()
            {
            });
        }

        public static Routine2 LogError(string log)
        {
            return Routine2.Func(delegate ()
            {
            });
        }
        #endregion

        #region IEnumerator
        public virtual bool MoveNext()
        {
            if (!_isRunning)
            {
                return false;
            }
            try
            {
                // A null child counts as finished, so an empty Routine2 ends on its first step.
                bool hasNext = _child != null && _child.MoveNext();
                if (!hasNext)
                {
                    _child = null;
                }
                _isRunning = hasNext;

                return hasNext;
            }
            catch (Exception ex)
            {
                // The routine is stopped before the error is handled, so later MoveNext calls
                // return false.
                Stop();
                if (ErrorHandler == null)
                {
                    throw ex;
                }
                else
                {
                    ErrorHandler(ex);
                    return false;
                }
            }
        }

        public virtual object Current
        {
            get
            {
                return _child == null ? null : _child.Current;
            }
        }

        public virtual void Reset()
        {
            // After completion or Stop the child is null, so Reset does nothing and the routine
            // remains finished.
            if (_child != null)
            {
                _child.Reset();
            }
        }
        #endregion

        #region RoutineGroup
        /// <summary>
        /// 中身が空であるかどうか
        /// </summary>
        public virtual bool IsEmpty { get { return _child == null; } }

        /// <summary>
        /// 中身をなくす
        /// </summary>
        public virtual void Stop()
        {
            _isRunning = false;
            _child = null;
        }

        /// <summary>
        /// The base class keeps no list, so adding to a plain Routine2 has no effect; RoutineGroup
        /// overrides this.
        /// </summary>
        public virtual void Add(IEnumerator i)
        { }

        /// <summary>
        /// 複数追加できるやつ
        /// </summary>
        public virtual void Add(params IEnumerator[] routines)
        {
            // Each item goes through the virtual single Add, so a RoutineGroup stores the items in
            // order.
            foreach (IEnumerator rtn in routines)
            {
                Add(rtn);
            }
        }

        public Routine2 Named(string name)
        {
            Name = name;
            return this;
        }

        /// <summary>
        /// Routine2の数を返す
        /// </summary>
        public virtual int Count
        {
            get { return 0; }
        }
        #endregion

        internal bool IsOverridenEndTime
        {
            get
            {
                return _inTime.HasValue;
            }
        }

        /// <summary>
        /// 終了したかどうかを判定するメソッド
        /// </summary>
        internal virtual bool InTime
        {
            get
            {
                // An empty routine never holds back its serial group. With EndTime set, the
                // timer's flag decides; otherwise a running routine is in time.
                return IsEmpty ? false : IsOverridenEndTime ? _inTime.Value : true;
            }
        }

        /// <summary>
        /// 制限時間を設定する
        /// </summary>
        public virtual Routine2 EndTime(float endTime)
        {
            // This routine and a timer run in parallel, and the timer starts with the first step.
            // After endTime seconds the timer sets _inTime false, so an enclosing serial group
            // moves on to its next child while this routine keeps being stepped. The returned
            // group, not this routine, must be added to the parent.
            _inTime = true;
            return Routine2.Parallel(
                this,
                Routine2.Then(endTime, Routine2.Func(() => { _inTime = false; }))
            );
        }

        /// <summary>
        /// 子が終了時間を使っていないか確認し、使っていたら制限時間別タスクを追加する
        /// </summary>
        public virtual Routine2 IgnoreChildrenEndTime()
        {
            // A plain routine has no children to wait for, so it returns itself.
            return this;
        }
    }
}
