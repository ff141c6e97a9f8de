/*
 * Holds scene-set tuning for the curse shift effect. Awake publishes the most recently awakened
 * instance as Instance; CurseDisplay reads Dest from it, and CurseShifDisplay reads the curve,
 * timings and wave settings.
 */
using UnityEngine;

namespace EvdeMex.App.ReversiD.Battles.Views
{
    public class CurseShifParam : MonoBehaviour
    {
        public static CurseShifParam Instance { get; private set; }
        public float WaveSize = 0.1f;
        public float WaveTimes = 1f;
        public Vector2 Dest;
        public AnimationCurve Easing;
        public float Duration;
        public float ShiftDisplayDestroyDelay;
        
        private void Awake()
        {
            Instance = this;
        }
    }
}
