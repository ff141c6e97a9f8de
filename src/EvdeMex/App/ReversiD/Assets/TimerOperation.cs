/*
 * Calls an action at a time interval for a set total duration while a coroutine waits on this
 * instruction. Each poll of keepWaiting either fires the action and resets the interval clock, or
 * adds the frame delta to it, and every poll adds the delta to the running total.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace EvdeMex.App.ReversiD.Assets
{
    public class TimerOperation : CustomYieldInstruction
    {
        [Serializable]
        public class Settings
        {
            public float duration;
            public float interval;
        }
        
        private float m_Duration;
        private float m_Interval;
        
        private UnityAction m_Action;

        private float m_Accum = 0f;
        private float m_TotalAccum = 0f;
        
        public TimerOperation(TimerOperation.Settings settings, UnityAction action)
                : this(settings.duration, settings.interval, action)
        {
        }

        public TimerOperation(float duration, float interval, UnityAction action)
        {
            m_Duration = duration;
            m_Interval = interval;
            m_Action = action;
        }

        public override bool keepWaiting
        {
            get {
                // The poll that fires adds no time to the interval clock. An interval of zero or
                // less fires on every poll, starting with the first one.
                if (m_Accum >= m_Interval)
                {
                    m_Accum = 0f;
                    m_Action();
                }
                else
                {
                    m_Accum += Time.deltaTime;
                }

                m_TotalAccum += Time.deltaTime;
                // A duration of 0 still allows one poll, because the total already exceeds it
                // after the first delta.
                return m_TotalAccum <= m_Duration;
            }
        }
    }
}
