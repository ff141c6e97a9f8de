/*
 * Moves a float from a start value to an end value along an animation curve while a coroutine
 * waits on this instruction. Each time keepWaiting is polled, value is recomputed from the elapsed
 * time and then the frame delta is added. Once the elapsed time passes the duration, the clock
 * restarts and a loop counter grows until it reaches the loop count. Stop ends the wait on the
 * next poll.
 */
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Assets
{
    public class AnimateOperation : CustomYieldInstruction
    {
        [Serializable]
        public class Settings
        {
            public AnimationCurve curve;
            public float duration;
            public int loopCount;
        }
        
        private float m_From;
        private float m_To;
        private AnimationCurve m_Curve;
        private float m_Duration;
        private int m_LoopCount;
        private float m_Accum = 0f;
        private int m_Count = 0;

        public AnimateOperation(float from, float to, Settings settings)
                : this(from, to, settings.curve, settings.duration, settings.loopCount)
        {
        }

        public AnimateOperation(float from, float to, AnimationCurve curve, float duration, int loopCount)
        {
            m_From = from;
            m_To = to;
            m_Curve = curve;
            m_Duration = duration;
            m_LoopCount = loopCount;
        }

        public float value { get; private set; }

        public override bool keepWaiting
        {
            get
            {
                // With a duration of zero or less, the curve is always read at time 0. Otherwise
                // time can slightly exceed 1 on the poll before the reset, and LerpUnclamped lets
                // value overshoot.
                float time = m_Duration > 0f ? m_Accum / m_Duration : 0f;
                value = Mathf.LerpUnclamped(m_From, m_To, m_Curve.Evaluate(time));

                if (m_Accum > m_Duration)
                {
                    m_Accum = 0f;
                    m_Count++;
                }
                else
                {
                    m_Accum += Time.deltaTime;
                }

                // A loop count of zero keeps waiting until Stop is called.
                return m_LoopCount == 0 || m_Count < m_LoopCount;
            }
        }

        public void Stop()
        {
            // Making both counters 1 turns the final check in keepWaiting false, even for a zero
            // loop count.
            m_Count = m_LoopCount = 1;
        }
    }
}
