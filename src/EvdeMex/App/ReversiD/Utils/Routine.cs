// ReSharper disable InconsistentNaming
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace EvdeMex.App.ReversiD.Utils
{
    /// <summary>
    /// Base of a small coroutine composition kit: a routine is stepped by repeated MoveNext calls
    /// and returns true while it has more work. The base itself finishes at once and ignores added
    /// children. The serial and parallel subclasses hold children either as a deferred sequence in
    /// _tasks, turned into a concrete collection on the first MoveNext, or as a collection from the
    /// start.
    /// </summary>
    public class Routine : IEnumerator
    {
        /// <summary>
        /// Deferred children: while this is set, Add appends by concatenation, and the list or
        /// queue stays null until the first MoveNext.
        /// </summary>
        protected IEnumerable<IEnumerator> _tasks = null;
        protected List<IEnumerator> _currentTasks = null;
        /// <summary>
        /// Cleared by Stop; serial, parallel and tween routines check it so that a stopped routine
        /// reports no more work.
        /// </summary>
        protected bool _isPlaying = true;

        public Routine()
        {
        }

        public int Count
        {
            // Reports 0 while a parallel routine's children are still deferred. Serial routines
            // keep their children in their own queue and never fill this list, so for them it
            // stays 0.
            get { return _currentTasks == null ? 0 : _currentTasks.Count; }
        }

        // 没有任何子任务
        public virtual bool IsEmpty
        {
            get { return Count == 0; }
        }

        public static Routine Serial()
        {
            return new SerialRoutine();
        }

        public static Routine Serial(Queue<IEnumerator> routines)
        {
            return new SerialRoutine(routines);
        }

        /// <summary>
        /// Copies the arguments into a queue in argument order, so they run first to last.
        /// </summary>
        public static Routine Serial(params IEnumerator[] routines)
        {
            var q = new Queue<IEnumerator>();
            foreach (var routine in routines)
                q.Enqueue(routine);
            return new SerialRoutine(q);
        }

        public static Routine Serial(IEnumerable<IEnumerator> routines)
        {
            return new SerialRoutine(routines);
        }

        /// <summary>
        /// Ignored here; only the serial and parallel routines keep children.
        /// </summary>
        public virtual void Add(IEnumerator e)
        {
        }

        /// <summary>
        /// Goes through the virtual single-item Add, so each subclass's own rule for appending
        /// applies.
        /// </summary>
        public virtual void Add(params IEnumerator[] routines)
        {
            foreach (IEnumerator routine in routines)
                Add(routine);
        }

        public virtual void UnShift(IEnumerator e)
        {
        }

// ReSharper disable once InconsistentNaming
        public static Routine Parallel()
        {
            return new ParallelRoutine();
        }

        public static Routine Parallel(List<IEnumerator> routines)
        {
            return new ParallelRoutine(routines);
        }

        public static Routine Parallel(params IEnumerator[] routines)
        {
            var l = new List<IEnumerator>();
            foreach (var routine in routines)
                l.Add(routine);
            return new ParallelRoutine(l);
        }

        public static Routine Parallel(IEnumerable<IEnumerator> routines)
        {
            return new ParallelRoutine(routines);
        }

        /// <summary>
        /// The action runs on the first step, not when Func is called, because the local iterator
        /// body is deferred. It then yields once, so the routine takes two MoveNext calls: true
        /// after the action, false on the next.
        /// </summary>
        public static Routine Func(Action action)
        {
            return Serial(_Func(action));

            IEnumerator _Func(Action act)
            {
                if (act != null)
                {
                    act();
                }

                yield return 0;
            }
        }

        /// <summary>
        /// A serial routine with an empty queue: its first MoveNext returns false, but children may
        /// still be added.
        /// </summary>
        public static Routine Empty()
        {
            return Serial();
        }

        public static WaitRoutine Wait(float delay)
        {
            return new WaitRoutine(delay);
        }

        /// <summary>
        /// Waits the given real seconds, then runs each enumerator in turn; Then(0.5f, a, b) steps
        /// the wait, then a to its end, then b.
        /// </summary>
        public static Routine Then(float delay, params IEnumerator[] e)
        {
            var x = Serial(Wait(delay));
            foreach (var t in e)
                x.Add(t);

            return x;
        }

        public static TweenRoutine Tween(Tween tween)
        {
            return new TweenRoutine(tween);
        }

        public static SerialTweenRoutine SerialTween(params Tween[] tweens)
        {
            var l = new List<Tween>();
            l.AddRange(tweens);
            return new SerialTweenRoutine(l);
        }

        /// <summary>
        /// The factory runs only when the serial routine reaches the Func step. Its result is added
        /// to the empty parallel routine, which the serial routine steps in the same call once the
        /// Func step ends.
        /// </summary>
        public static Routine Lazy(Func<IEnumerator> lazyFactory)
        {
            var lazy = Parallel();
            return Serial(Func(() => { lazy.Add(lazyFactory()); }), lazy);
        }

        public string DebugID { get; set; }

        public override string ToString()
        {
            return $"Routine[{DebugID ?? String.Empty}]";
        }

        /// <summary>
        /// Plain IEnumerator children are only dropped from the list; only nested Routine children
        /// are told to stop.
        /// </summary>
        public virtual void Stop()
        {
            _isPlaying = false;
            DisposeChildren();
        }

        protected virtual void DisposeChildren()
        {
            if (_currentTasks == null)
                return;

            foreach (var e in _currentTasks)
            {
                if (e is Routine r)
                    r.Stop();
            }

            _currentTasks.Clear();
        }


        // ReSharper disable once InconsistentNaming
        public Action<Exception> ErrorHandler { get; set; } = null;

        /// <summary>
        /// The base routine has no work, so a bare Routine finishes on its first step.
        /// </summary>
        public virtual bool MoveNext()
        {
            return false;
        }

        public virtual object Current => null;

        public virtual void Reset()
        {
        }
    }

    /// <summary>
    /// Waits a number of seconds of unscaled real time, so Time.timeScale does not affect it.
    /// </summary>
    public class WaitRoutine : Routine
    {
        private float delay;
        private float? time = null;

        internal WaitRoutine(float delay)
        {
            this.delay = delay;
        }

        public override bool MoveNext()
        {
            // The deadline is fixed on the first MoveNext, not at construction: delay 0.5 first
            // stepped at 10.0 gives 10.5, and each step returns true until real time reaches 10.5.
            time = time ?? Time.realtimeSinceStartup + delay;

            return time.HasValue && Time.realtimeSinceStartup < time.Value;
        }

        public override object Current => null;

        public override void Reset()
        {
        }

        public override void Stop()
        {
            base.Stop();
            // A deadline of 0 is never later than the current real time, so the next MoveNext
            // returns false.
            time = 0f;
        }
    }

    public class TweenRoutine : Routine
    {
        private readonly Tween tween;
        private bool isStartTween = false;

        internal TweenRoutine(Tween tween)
        {
            this.tween = tween;
        }

        /// <summary>
        /// Starts the tween on the first step rather than when it is built, so a tween queued
        /// behind other work does not play early.
        /// </summary>
        public override bool MoveNext()
        {
            if (!isStartTween)
            {
                isStartTween = true;
                tween.Play();
            }

            return tween.IsPlaying && _isPlaying;
        }

        public override object Current => null;

        public override void Reset()
        {
        }

        public override void Stop()
        {
            base.Stop();
            tween.Stop();
        }
    }

    /// <summary>
    /// Plays tweens one after another by running them all at once, with each delay pushed back to
    /// the end of the previous tween.
    /// </summary>
    public class SerialTweenRoutine : ParallelRoutine
    {
        internal SerialTweenRoutine(List<Tween> tweens) : base(Convert(tweens))
        {
        }

        /// <summary>
        /// TimeSlide entries are not played; they pull the running end time back so that the next
        /// tween overlaps. For example, A(delay 0, time 1), then TimeSlide(time 0.3), then B(delay
        /// 0, time 1) gives A ending at 1, a total of 0.7, and B with delay 0.7 ending at 1.7. The
        /// passed tweens' delay fields are changed in place.
        /// </summary>
        private static List<IEnumerator> Convert(List<Tween> tweens)
        {
            var l = new List<IEnumerator>();
            var totalTime = 0f;
            foreach (var t in tweens)
            {
                if (t is TimeSlide)
                    totalTime -= t.time;
                else
                {
                    t.delay += totalTime;
                    // The delay just set already includes the running total, so this tween's end
                    // becomes the new total.
                    totalTime = t.delay + t.time;
                    l.Add(Routine.Tween(t));
                }
            }

            return l;
        }
    }

    /// <summary>
    /// Steps every child once per MoveNext and keeps going while any child still reports work;
    /// finished children are removed after each pass.
    /// </summary>
    public class ParallelRoutine : Routine
    {
        // ReSharper disable once UnusedMember.Local
        internal ParallelRoutine()
        {
            _currentTasks = new List<IEnumerator>();
        }

        // ReSharper disable once UnusedMember.Local
        internal ParallelRoutine(IEnumerable<IEnumerator> routines)
        {
            _tasks = routines;
        }

        internal ParallelRoutine(List<IEnumerator> routines)
        {
            // Keeps the passed list itself rather than a copy, so later changes the caller makes
            // to it show up here.
            _currentTasks = routines;
        }

        public override void Add(IEnumerator e)
        {
            if (_tasks != null)
            {
                // Concat builds a new lazy sequence, so children added before the first step join
                // the deferred ones in order.
                _tasks = _tasks.Concat(new IEnumerator[] { e });
            }
            else if (_currentTasks != null)
            {
                _currentTasks.Add(e);
            }
            else
                throw new Exception("can't Add a child to Routine");
        }

        /// <summary>
        /// Works on the list form only: the child goes to the front of _currentTasks and is stepped
        /// first in the next pass.
        /// </summary>
        public override void UnShift(IEnumerator e)
        {
            _currentTasks.Insert(0, e);
        }

        public override string ToString()
        {
            return $"ParallelRoutine[{DebugID}]";
        }

        public override bool MoveNext()
        {
            if (_currentTasks == null && _tasks != null)
            {
                _currentTasks = _tasks.ToList();
                _tasks = null;
            }


            var rslt = false;
            var done = new List<IEnumerator>();
            // Iterates over a copy so that a child may add children to this routine mid-pass;
            // those are first stepped on the next call.
            foreach (var r in _currentTasks.ToList())
            {
                try
                {
                    if (!_isPlaying)
                        break;
                    var m = r.MoveNext();
                    // True if any child still has work: with A finishing and B running, the call
                    // returns true and only A is removed.
                    rslt = rslt || m;
                    if (!m)
                        done.Add(r);
                }
                catch (Exception e)
                {
                    // With a handler the failed child is dropped and the routine keeps going, even
                    // if it was the last one; with none the exception is thrown on to the caller.
                    if (ErrorHandler != null)
                    {
                        ErrorHandler(e);
                        done.Add(r);
                        rslt = true;
                    }
                    else
                        throw;
                }
            }

            // After Stop the list has already been cleared, so nothing is removed here.
            if (_isPlaying)
                foreach (var e in done)
                    _currentTasks.Remove(e);

            // An empty list gives false on the first call, so an empty parallel routine ends at
            // once.
            return rslt;
        }

        public override object Current => null;

        public override void Reset()
        {
        }
    }

    /// <summary>
    /// Runs children one at a time: current is stepped until it reports no more work, and then the
    /// next child is taken from the queue.
    /// </summary>
    public class SerialRoutine : Routine
    {
        private IEnumerator current;
        protected Queue<IEnumerator> _routines;

        internal SerialRoutine(IEnumerable<IEnumerator> routines)
        {
            _tasks = routines;
        }

        internal SerialRoutine()
        {
            _routines = new Queue<IEnumerator>();
        }

        internal SerialRoutine(IEnumerator routine)
        {
            _routines = new Queue<IEnumerator>();
            _routines.Enqueue(routine);
        }

        internal SerialRoutine(Queue<IEnumerator> routines)
        {
            _routines = routines;
        }

        /// <summary>
        /// Stops the running child as well as every queued Routine, then empties the queue.
        /// </summary>
        protected override void DisposeChildren()
        {
            if (current is Routine c)
                c.Stop();

            if (_routines == null)
                return;

            foreach (var e in _routines)
            {
                if (e is Routine r)
                    r.Stop();
            }

            _routines.Clear();
        }

        public override void Add(IEnumerator e)
        {
            if (_tasks != null)
            {
                _tasks = _tasks.Concat(new IEnumerator[] { e });
            }
            else if (_routines != null)
            {
                _routines.Enqueue(e);
            }
            else
                throw new Exception("can't Add a child to Routine");
        }

        /// <summary>
        /// Rebuilds the queue with e in front; the running child is not interrupted, so e runs
        /// right after it.
        /// </summary>
        public override void UnShift(IEnumerator e)
        {
            var rest = new Queue<IEnumerator>(_routines);
            _routines = new Queue<IEnumerator>();
            Add(e);
            foreach (var r in rest)
                Add(r);
        }

        public override string ToString()
        {
            return $"SerialRoutine[{DebugID}]";
        }

        public override bool MoveNext()
        {
            if (_routines == null && _tasks != null)
            {
                _routines = new Queue<IEnumerator>();
                _tasks.ToList().ForEach(_routines.Enqueue);
                _tasks = null;
            }

            if (!_isPlaying)
                return false;

            if (current == null)
            {
                if (_routines.Count == 0)
                    return false;
                current = _routines.Dequeue();
            }

            var rslt = false;
            try
            {
                rslt = current.MoveNext();
            }
            catch (Exception e)
            {
                // A failing child goes to the handler if one is set, and otherwise the error is
                // dropped. Either way the result stays false, so the child counts as finished.
                ErrorHandler?.Invoke(e);
            }

            // With nothing queued, the child's result is returned as is and current keeps that
            // child; a child added later is taken after that child's next false step.
            if (_routines.Count == 0)
                return rslt;
            if (rslt)
                return true;

            // When a child ends and more are queued, the next one is taken and stepped in the same
            // call, so no step is spent idle between children.
            current = _routines.Dequeue();
            return MoveNext();
        }

        public override object Current => current.Current;

        public override void Reset()
        {
        }

        /// <summary>
        /// Counts only queued children; the running child is not included.
        /// </summary>
        public override bool IsEmpty
        {
            get { return _routines.Count == 0; }
        }
    }

    public static class RoutineDebugUtils
    {
        public static bool PrintEveryFrame;
        private static readonly Dictionary<int, string> _idToCaller = new Dictionary<int, string>();
        private static int _sid = 0;

        /// <summary>
        /// Walks the current stack and records the first frame from outside the routine, tween,
        /// LINQ and debug files, wrapped in rich-text bold tags, under a new id starting at 1.
        /// </summary>
        public static int Resister()
        {
            var s = new System.Diagnostics.StackTrace(true);
            var caller = s.GetFrames().FirstOrDefault(stackFrame =>
            {
                var name = stackFrame.GetFileName();
                return !string.IsNullOrEmpty(name) &&
                       !name.Contains("Routine.cs") &&
                       !name.Contains("Routine2.cs") &&
                       !name.Contains("Enumerable.cs") &&
                       !name.Contains("Tween.cs") &&
                       !name.Contains("RoutineDebugUtils.cs");
            });
            // Falls back to a red rich-text note when no frame has a file name outside those
            // files.
            var sCaller = (caller == null ? "<color=red>unknown (maybe Routine2.Lazy(GetEnumerator()))</color>" : caller.ToString());
            var id = ++_sid;
            _idToCaller.Add(id, "<b>" + sCaller + "</b>");
            return id;
        }

        public static int WarningHeapSize = 80;
        static int lastHeap;

        public static void BeginSample()
        {
            // Records the Mono heap size in use as the starting point of a sample.
            lastHeap = (int)UnityEngine.Profiling.Profiler.GetMonoUsedSizeLong();
        }

        public static void EndSample(int uqid, string name)
        {
        }
    }
}
