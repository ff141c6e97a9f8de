/*
 * Shows a confusion effect over a display object using a pair of pooled particle objects: a
 * confusion effect and a transition effect. ConfusionParticle holds the pair and activates or
 * destroys both together. ConfusionDisplay.Show takes a pair from the normal or mini pool and
 * gives each object a ConfusionLocationSync that follows the target. It registers both syncs in a
 * shared static list, plays the transition, and plays the confusion particle 56 frames later. Hide
 * returns the pair to its pool and removes the syncs from the list. The static Visible and
 * DestroyAll act on every registered sync.
 */
namespace EvdeMex.App.ReversiD.Battles.Views
{
    using System.Collections;
    using System.Collections.Generic;
    using Presentations;
    using pumpkin.display;
    using UnityEngine;

    public class ConfusionParticle : IGameObjectContainer
    {
        public GameObject confusion;
        public GameObject transition;

        public List<GameObject> Children
        {
            get
            {
                // A new list is built on each read and null fields are skipped, so it holds zero
                // to two objects.
                var list = new List<GameObject>();
                if (confusion != null) list.Add(confusion);
                if (transition != null) list.Add(transition);
                return list;
            }
        }

        public void SetActive(bool value)
        {
            if (confusion != null) confusion.SetActive(value);
            if (transition != null) transition.SetActive(value);
        }

        public void Destroy()
        {
            Object.Destroy(confusion);
            // Both fields are nulled so that Children and SetActive treat the container as empty
            // afterwards.
            confusion = null;
            
            Object.Destroy(transition);
            transition = null;
        }
    }
    
    public class ConfusionDisplay
    {
        /// <summary>
        /// Shared by every display, so that Visible and DestroyAll can reach the syncs of all shown
        /// effects.
        /// </summary>
        internal static readonly List<ConfusionLocationSync> allConfusions = new List<ConfusionLocationSync>();

        DisplayObject _target;
        bool _isMini;
        
        ConfusionLocationSync _locSync;
        ConfusionLocationSync _locSync2;
        
        private ConfusionParticle _confuse;
        
        private readonly Vector2 _offset;

        public ConfusionDisplay(MovieClip guide, bool isMini, Vector2 offset)
        {
            _target = guide;
            _isMini = isMini;
            _offset = offset;
        }

        public static bool Visible {set
        {
            if (allConfusions == null) return;
            allConfusions.ForEach(aura =>
            {
                aura.gameObject.SetActive(value);
            });
        }}
        
        
        public static void DestroyAll()
        {
            if (allConfusions == null) return;
            // This destroys each sync component, not its game object. The list is cleared at once
            // because OnDestroy runs only later.
            allConfusions.ForEach(Object.Destroy);
            allConfusions.Clear();
        }
        
        public IEnumerator Show()
        {
            // Calling Show again while a particle is held does nothing.
            if (_confuse != null) yield break;
            _confuse = _isMini ? BattleObjectPool.ConfusionMiniPool.New() : BattleObjectPool.ConfusionPool.New();
            // If the pool yields null, the routine ends with nothing registered.
            if (_confuse == null) yield break;
            var particle = _confuse;
            
            var confusion = _confuse.confusion;
            _locSync = confusion.GetComponent<ConfusionLocationSync>();
            if (_locSync == null) _locSync = confusion.AddComponent<ConfusionLocationSync>();
            _locSync.Target = _target;
            // Only the confusion sync gets _offset, and the transition sync keeps whatever Offset
            // it already has.
            _locSync.Offset = _offset;
            allConfusions.Add(_locSync);
            
            var confusionTransition = _confuse.transition;
            _locSync2 = confusionTransition.GetComponent<ConfusionLocationSync>();
            if (_locSync2 == null) _locSync2 = confusionTransition.AddComponent<ConfusionLocationSync>();
            _locSync2.Target = _target;
            allConfusions.Add(_locSync2);
        
            confusionTransition.PlayParticle();

            yield return null;
            // After each wait, a different _confuse means Hide (and maybe a new Show) ran in the
            // meantime. The routine then stops rather than playing a particle that was already
            // returned.
            if (_confuse != particle) yield break;

            confusionTransition.PlayParticle();
            
            var frm = 0;
            while (frm++ < 55) yield return null;
            if (_confuse != particle) yield break;
            
            confusion.PlayParticle();
        }

        public void Hide()
        {
            // If the matching pool is null, the particle is not returned, but all references below
            // are still cleared.
            if (_isMini)
            {
                if (BattleObjectPool.ConfusionMiniPool != null)
                    BattleObjectPool.ConfusionMiniPool.Return(_confuse);
            }
            else
            {
                if (BattleObjectPool.ConfusionPool != null) BattleObjectPool.ConfusionPool.Return(_confuse);
            }

            // Remove drops only the first matching entry, and a null sync (after a failed pool
            // take) matches nothing.
            allConfusions.Remove(_locSync);
            allConfusions.Remove(_locSync2);
            _locSync = null;
            _locSync2 = null;
            _confuse = null;
        }
    }

    /// <summary>
    /// Follows a target like SyncLocation3D and also unregisters itself from the shared list.
    /// </summary>
    public class ConfusionLocationSync : ReversiD.Presentations.SyncLocation3D
    {
        private void OnDestroy()
        {
            // This removes every entry of a destroyed sync from the shared list so later loops over
            // the list skip it.
            ConfusionDisplay.allConfusions.RemoveAll(sync => sync == this);
        }
    }
}
