/*
 * Takes a pooled animated banner for one wave display type, turns it on, and hooks an optional
 * callback to its animator events. It reports that playback is running while the animator stays in
 * the state it was in at construction and has not reached 90% of it. PlayAndRemove waits for that
 * playback to end and, 0.3 seconds later, returns the object to the pool it came from. Show and
 * Hide finish at once without doing anything.
 */
using Zenject;
using System;
using System.Collections;
using UnityEngine;
using EvdeMex.App.ReversiD.Battles.Interfaces;
using EvdeMex.App.ReversiD.Common.Interfaces;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine.UI;
using System.Linq;
using EvdeMex.App.ReversiD.Battles.Presentations;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class WaveDisplay: IDisplay
    {
        GameObject _display;
        Animator _animator;
        AnimatorEventListener _listener;
        /// <summary>
        /// Animator state at construction; IsPlaying turns false as soon as the animator moves to
        /// any other state.
        /// </summary>
        int _lastStateHash;
        ObjectPool<GameObject> _pool;

        public WaveDisplay(WaveDisplayType type, Action onMarkerHandler = null)
        {
            // BuildDisplay also sets _pool, which Destroy later uses to return this object.
            _display = BuildDisplay(type);

            // When the pool yields no object, the constructor stops here, leaving the listener and
            // animator unset.
            if (_display == null)
            {
                return;
            }
            // For the three banners named below, each child Image gets its material's shader
            // replaced by the one Shader.Find returns for the same name.
            DirtyHack(_display);
            _display.SetActive(true);

            _listener = _display.GetComponent<AnimatorEventListener>();
            if (_listener == null)
            {
                // A pooled object may already carry the listener from an earlier use, so one is
                // added only when missing.
                _listener = _display.AddComponent<AnimatorEventListener>();
            }
            SetSound(onMarkerHandler);

            _animator = _display.GetComponent<Animator>();
            _lastStateHash = _animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        }

        public bool IsPlaying
        {
            get
            {
                AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
                // Example: in the starting state at normalizedTime 0.95 this gives false, so
                // playback counts as done at 90% of the clip.
                return stateInfo.fullPathHash == _lastStateHash && stateInfo.normalizedTime < 0.9;
            }
        }

        void DirtyHack(GameObject display)
        {
            if (display.name == "FINALBATTLE1" || display.name == "YOULOSE1" || display.name == "GAMEOVER1")
            {
                display.GetComponentsInChildren<Image>().ToList().ForEach(image =>
                {
                    var shader = Shader.Find(image.material.shader.name);
                    image.material.shader = shader;
                });
            }
        }

        public void Destroy()
        {
            // The object goes back to its pool, and the pool is then cleared, so a second call
            // returns nothing.
            if (_pool != null)
            {
                _pool.Return(_display);
            }
            _pool = null;
            _display = null;
            _animator = null;
        }

        void SetSound(Action onMarkerHandler)
        {
            // Reset runs first so a reused pooled object drops the handler from its earlier use,
            // even when no new handler is given.
            _listener.Reset();
            if (onMarkerHandler == null)
            {
                return;
            }
            _listener.Listen(onMarkerHandler);
        }

        GameObject BuildDisplay(WaveDisplayType type)
        {
            switch (type)
            {
                case WaveDisplayType.YOU_WIN:
                    _pool = BattleObjectPool.WaveDispWinPool;
                    break;

                case WaveDisplayType.YOU_LOSE:
                    _pool = BattleObjectPool.WaveDispLosePool;
                    break;

                case WaveDisplayType.GAME_OVER:
                    _pool = BattleObjectPool.WaveDispGameOverPool;
                    break;

                case WaveDisplayType.STAGE_CLEAR:
                    _pool = BattleObjectPool.WaveDispStageClearPool;
                    break;

                case WaveDisplayType.EXTRA_BATTLE:
                    _pool = BattleObjectPool.WaveDispExtraBattlePool;
                    break;

                case WaveDisplayType.FINAL_BATTLE:
                    _pool = BattleObjectPool.WaveDispFinalBattlePool;
                    break;

                default:
                    // Any other type throws before a pool is picked.
                    throw new Exception(string.Format("{0} is invalid wave display type.", type));
            }
            return _pool.New();
        }

        public IEnumerator Hide()
        {
            yield break;
        }

        public IEnumerator Show()
        {
            yield break;
        }

        public IEnumerator WaitPlayback()
        {
            while (IsPlaying)
            {
                yield return null;
            }
        }

        internal IEnumerator PlayAndRemove()
        {
            // Waits until IsPlaying is false, then 0.3 seconds more, then calls Destroy.
            return Routine2.Serial(
                WaitPlayback(),
                Routine2.Then(0.3f,
                    Routine2.Func(() => Destroy())
                )
            );
        }
    }
}
