/*
 * Moves a loaded "CRS_Shift" particle from its spawn point toward a screen position along an eased
 * straight line, with a sine wobble across that line, then destroys itself. Create starts a
 * coroutine that waits for the asset bundle request, instantiates the prefab at initPosition,
 * attaches this component, sets the destination and stores the callback. The curve, timings and
 * wave settings come from CurseShifParam.Instance. OnDestroy runs the callback, which CurseDisplay
 * uses to reattach its number container.
 */
using System;
using System.Collections;
using EvdeMex.App.ReversiD.Assets;
using EvdeMex.App.ReversiD.Presentations;
using EvdeMex.App.ReversiD.Utils;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class CurseShifDisplay : MonoBehaviour
    {
        private Vector3 _dest;
        private Vector3 _waveDirection;

        private float _time;
        private AnimationCurve _eaging;
        private float _duration;
        private Vector3 _start;
        public Action DestroyCallBack;

        private float _destroyDelay;
        private bool _destroying;

        public CurseShifDisplay() {}

        /// <summary>
        /// 予期せず破壊されないためにGOがない時はエフェクトを出さない
        /// </summary>
        /// <param name="destination"></param>
        /// <param name="initPosition"></param>
        /// <param name="onDestroyCallback"></param>
        public static void Create(Vector2 destination, Vector3 initPosition, Action onDestroyCallback)
        {
            UnityUtils.StartCoroutine(_Create(destination, initPosition, onDestroyCallback));
        }

        private static IEnumerator _Create(Vector2 destination, Vector3 initPosition, Action onDestroyCallback)
        {
            var fxID = "CRS_Shift";
            var request = AssetBundleUtils.LoadBattleParticle(fxID, onlyOnce: true);
            while (request.keepWaiting)
            {
                yield return null;
            }
            var go = Instantiate(
                request.GetAsset<GameObject>(),
                initPosition,
                Quaternion.identity
            );
            // AddComponent runs Awake immediately, so the tuning values are loaded before
            // SetDestination. Start runs later and records the spawn position as the path start.
            var curseShift = go.AddComponent<CurseShifDisplay>();
            curseShift.SetDestination(destination);
            curseShift.DestroyCallBack = onDestroyCallback;
        }

        private void Awake()
        {
            _time = 0f;
            _destroying = false;
            _eaging = CurseShifParam.Instance.Easing;
            _duration = CurseShifParam.Instance.Duration;
            _destroyDelay = CurseShifParam.Instance.ShiftDisplayDestroyDelay;
        }

        private void Start()
        {
            _start = transform.position;
        }

        /// <summary>
        /// Runs the callback at most once, whatever destroys the object.
        /// </summary>
        private void OnDestroy()
        {
            if (DestroyCallBack != null)
            {
                DestroyCallBack();
            }
            DestroyCallBack = null;
        }

        /// <summary>
        /// The screen point is converted to world space with the overlay particle camera. The
        /// direction is then turned 90 degrees about z to get the wobble axis; for example, (1,0,0)
        /// becomes (0,1,0).
        /// </summary>
        private void SetDestination(Vector2 screenLoc)
        {
            _dest = UnityUtils.ScreenToWorld(screenLoc, OverlayParticlesCamera.OVLParticleCam);
            var dir = (_dest - transform.position).normalized;
            _waveDirection = Quaternion.Euler(0, 0, 90) * dir;
        }

        private void Update()
        {
            if (_destroying) return;

            // t is the clamped fraction of Duration. The easing curve shapes progress along the
            // line, while the wave uses the raw t.
            var t = Mathf.Clamp01(_time / _duration);
            var percentage = _eaging.Evaluate(t);
            // 真っ直ぐな道を計算
            var position = Vector3.Lerp(_start, _dest, percentage);

            // 波の計算
            var theta = 2 * Mathf.PI * t * CurseShifParam.Instance.WaveTimes - Mathf.PI;
            // theta runs from -π to 2π·WaveTimes-π, so an integer WaveTimes gives zero offset at
            // both ends. With WaveTimes 1 the offset is -WaveSize at t 0.25 and +WaveSize at t
            // 0.75.
            var offset = Mathf.Sin(theta) * CurseShifParam.Instance.WaveSize;

            var wave = _waveDirection * offset;

            transform.position = position + wave;

            // _destroying schedules the delayed destroy only once and stops further movement. The
            // last position was computed with t clamped to 1.
            if (_time > _duration)
            {
                _destroying = true;

                UnityUtils.StartCoroutine(Routine2.Then(
                    _destroyDelay,
                    Routine2.Func(() =>
                    {
                        Destroy(gameObject);
                    }))
                );
            }
            _time += Time.deltaTime;
        }
    }
}
