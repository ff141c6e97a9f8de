/*
 * Runs several routines as one, either in parallel or in series. In parallel it steps every
 * unfinished child on each MoveNext; in series it stops after the first child that is still
 * InTime. Enumerators that are not Routine2 are wrapped on entry, so every child answers IsEmpty
 * and InTime. The group ends when no stepped child reports more work, then drops its children,
 * after which Add, Count and WaitAllChildren see nothing.
 */
using System;
using System.Collections;
using System.Linq;

namespace EvdeMex.App.ReversiD.Utils
{
    /// <summary>
    /// 複数のルーチンを走らせるためのルーチン
    /// </summary>
    public class RoutineGroup : Routine2
    {
        #region properties
        /// <summary>
        /// Set by Routine2.Serial; false gives parallel stepping.
        /// </summary>
        internal bool isSerial { get; set; }
        protected Routine2[] _children;
        #endregion

        public RoutineGroup(params IEnumerator[] routines)
        {
            // Routine2 children are kept as the same instances, so a routine placed in two groups
            // shares its state; a null entry becomes an empty routine that is skipped.
            _children = routines.Select(r => {
                var rtn = r as Routine2;
                return rtn ?? new Routine2(r);
            }).ToArray();
        }

        #region Routine2
        /// <summary>
        /// 中身がからか
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return _children == null || _children.Length == 0;
            }
        }

        internal override bool InTime
        {
            get
            {
                if (IsOverridenEndTime)
                {
                    return _inTime.Value;
                }

                // Any child that is still in time keeps the whole group in time for an outer
                // serial group.
                return _children != null ? _children.Any(c => c.InTime) : false;
            }
        }

        public override int Count
        {
            get
            {
                return IsEmpty ? 0 : (_children == null ? 0 : _children.Length);
            }
        }

        public override void Add(IEnumerator i)
        {
            if (_children == null)
            {
                // Once the group has finished or stopped, its children are gone and new routines
                // are ignored.
                return;
            }

            var rtn = i as Routine2;
            rtn = rtn ?? new Routine2(i);

            // The array is replaced by a copy that is one longer. The loop in MoveNext reads its
            // bound first, so a routine added while that loop runs is stepped only from the next
            // call.
            int oldLength = _children.Length;
            var newChildren = new Routine2[oldLength + 1];
            Array.Copy(_children, newChildren, oldLength);
            newChildren[oldLength] = rtn;
            _children = newChildren;
        }

        public override void Stop()
        {
            base.Stop();
            if (_children != null)
            {
                foreach (var child in _children)
                {
                    child.Stop();
                }
            }
            _children = null;
        }
        #endregion

        #region IEnumerator
        public override bool MoveNext()
        {
            if (!_isRunning) {
                _children = null;
                return false;
            }

            bool result = false;
            int len = _children.Length;
            for (int i = 0;i < len;i++)
            {
                // A child's step can stop this group, which clears the array.
                if (_children == null)
                {
                    break;
                }
                var child = _children[i];
                if (child.IsEmpty)
                {
                    continue;
                }
                try
                {
                    bool cr = child.MoveNext();
                    result |= cr;
                    // The last stepped child supplies Current for a serial group.
                    _child = child;
                    // In series, a child that is still in time blocks the rest. A child that has
                    // just ended is empty and no longer in time, so the next child starts in the
                    // same call. With A a one-second wait and B after it, B takes its first step
                    // on the call where A finishes.
                    if (isSerial && child.InTime)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // A failing child keeps the group running, and the remaining children are not
                    // stepped this time. The error goes to this group's handler when one is set
                    // and is otherwise dropped.
                    result = true;
                    if (ErrorHandler != null)
                    {
                        ErrorHandler(ex);
                    }
                    break;
                }
            }
            
            // When no child reported more work, the group ends and releases its children.
            _isRunning = result;
            if (!_isRunning)
            {
                _children = null;
            }
            return result;
        }

        public override object Current
        {
            get
            {
                // A parallel group has no single current value and yields null.
                return isSerial ? base.Current : null;
            }
        }
        #endregion

        public override Routine2 IgnoreChildrenEndTime()
        {
            // Appends a wait that lasts until this group's children are released, so an outer
            // serial group waits for full completion even after the children have reported InTime
            // false.
            return Routine2.Serial(
                this,
                WaitAllChildren()
            );
        }

        public IEnumerator WaitAllChildren()
        {
            bool processing = false;

            do
            {
                if (_children == null || _children.Length == 0)
                {
                    yield break;
                }

                foreach (var c in _children)
                {
                    // Once any child is seen unfinished, processing stays true, so the loop keeps
                    // yielding until the group clears its children on finishing or stopping.
                    processing |= !c.IsEmpty;
                }

                yield return null;
            } while (processing);
        }
    }
}
