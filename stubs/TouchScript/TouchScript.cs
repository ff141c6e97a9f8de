// Stand-in for the TouchScript input library (not its code): the gestures the game puts on its objects
// (TapGesture, LongPressGesture, PanGesture, MetaGesture) and the FullscreenLayer, each raising the events the
// game listens to. There is no touch screen: the host (player/) or a test touches an object through
// TouchManager (Tap, LongPress, Pan), which goes the way a touch goes in TouchScript: every enabled
// FullscreenLayer sees the touch begin, then the enabled gestures on the object and on its parents recognise it.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript
{
    public static class TouchManager
    {
        // A touch pressed and released on target.
        public static void Tap(GameObject target)
        {
            Touch(target, g => g.Tap());
        }

        // A touch held on target until it counts as a long press, then released.
        public static void LongPress(GameObject target)
        {
            Touch(target, g => g.LongPress());
        }

        // A touch pressed on target and moved, then released (the game reads where it is from Input).
        public static void Pan(GameObject target)
        {
            Touch(target, g => g.Pan());
        }

        private static void Touch(GameObject target, Action<Gesture> recognise)
        {
            foreach (var layer in FullscreenLayer.Active())
                layer.RaiseTouchBegan();
            if (target == null) return;
            var gestures = GesturesOn(target);
            foreach (var g in gestures)
                if (g.isActiveAndEnabled) g.Press();
            // A handler that throws is logged and the touch goes on, as Unity does with an event handler's exception.
            foreach (var g in gestures)
                if (g.isActiveAndEnabled) { try { recognise(g); } catch (Exception e) { Debug.LogException(e); } }
            foreach (var g in gestures)
                if (g.isActiveAndEnabled) g.Release();
        }

        private static List<Gesture> GesturesOn(GameObject target)
        {
            var list = new List<Gesture>();
            for (Transform t = target.transform; t != null; t = t.parent)
                list.AddRange(t.gameObject.GetComponents<Gesture>());
            return list;
        }
    }
}

namespace TouchScript.Hit
{
    // What a touch hit: the object under it (the game imports this namespace).
    public struct HitData
    {
        public Transform Target;
    }
}

namespace TouchScript.Layers
{
    public abstract class TouchLayer : MonoBehaviour
    {
        // A touch began on this layer.
        public event EventHandler<EventArgs> TouchBegan;

        internal void RaiseTouchBegan()
        {
            var handler = TouchBegan;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    // The layer that takes every touch on the screen.
    public class FullscreenLayer : TouchLayer
    {
        private static readonly List<FullscreenLayer> sEnabled = new List<FullscreenLayer>();

        internal static FullscreenLayer[] Active()
        {
            sEnabled.RemoveAll(l => l == null);
            return sEnabled.FindAll(l => l.isActiveAndEnabled).ToArray();
        }

        private void OnEnable()
        {
            if (!sEnabled.Contains(this)) sEnabled.Add(this);
        }

        private void OnDisable()
        {
            sEnabled.Remove(this);
        }
    }
}

namespace TouchScript.Gestures
{
    public abstract class Gesture : MonoBehaviour
    {
        internal virtual void Press() { }
        internal virtual void Tap() { }
        internal virtual void LongPress() { }
        internal virtual void Pan() { }
        internal virtual void Release() { }

        protected void Raise(EventHandler<EventArgs> handler)
        {
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }

    public class TapGesture : Gesture
    {
        public event EventHandler<EventArgs> Tapped;

        internal override void Tap() { Raise(Tapped); }
    }

    public class LongPressGesture : Gesture
    {
        public event EventHandler<EventArgs> LongPressed;

        internal override void LongPress() { Raise(LongPressed); }
    }

    public class PanGesture : Gesture
    {
        public event EventHandler<EventArgs> Panned;

        internal override void Pan() { Raise(Panned); }
    }

    // Reports the touches themselves: here, each one that ended on the object.
    public class MetaGesture : Gesture
    {
        public event EventHandler<EventArgs> TouchEnded;

        internal override void Release() { Raise(TouchEnded); }
    }
}
