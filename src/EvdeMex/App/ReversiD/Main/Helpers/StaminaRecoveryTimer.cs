/*
 * Counts stamina points recovered over time as APIClock ticks. Starting from the first recovery
 * time, it adds a point each time the clock passes NextRecoveryTime and moves that time forward by
 * one interval. The points due in each tick are reported to the callback. An interval of zero or
 * less leaves the timer idle, and Destroy unhooks it from the clock.
 */
using System;
using UnityEngine;

using EvdeMex.App.ReversiD.Alerts;
using EvdeMex.App.ReversiD.Main.Views;
using EvdeMex.App.ReversiD.Main.Models;

namespace EvdeMex.App.ReversiD.Main.Helpers
{
    public class StaminaRecoveryTimer
    {
        private const string ALERT_BODY = "体力が全快しました!";

        private int mMaxStamina;
        private double mFirstRecoveryTime;
        private int mRecoverySpeedSeconds;
        private Action<int> mRecoveryCallback;

        public StaminaRecoveryTimer(int maxStamina, double firstRecoveryTime, int recoverySpeedSeconds, Action<int> recoveryCallback)
        {
            this.mMaxStamina = maxStamina;
            this.mFirstRecoveryTime = firstRecoveryTime;
            this.mRecoverySpeedSeconds = recoverySpeedSeconds;
            this.mRecoveryCallback = recoveryCallback;

            if (this.mRecoverySpeedSeconds > 0)
            {
                this.NextRecoveryTime = this.mFirstRecoveryTime;
                APIClock.Instance.TickEvent += this.OnTickTack;
            }
        }

        public void Destroy()
        {
            APIClock.Instance.TickEvent -= this.OnTickTack;
            this.mRecoverySpeedSeconds = 0;
            this.mFirstRecoveryTime = 0;
            this.mRecoveryCallback = null;
        }


        /// <summary>
        /// Clock time of the next point; it stays 0 when the interval is not positive.
        /// </summary>
        public double NextRecoveryTime
        {
            get;
            private set;
        }

        private void OnTickTack(object sener, APIClockEventArgs args)
        {
            int remainStamina = 0;
            // Example: a NextRecoveryTime of 1000, a 300-second interval (step 300000) and a Now
            // of 700000 give three points and move NextRecoveryTime to 901000. At most mMaxStamina
            // points are counted per tick, and any still due are counted on later ticks.
            while (APIClock.Instance.Now >= this.NextRecoveryTime && this.mMaxStamina > remainStamina)
            {
                remainStamina++;
                // The interval is in seconds and is multiplied by 1000 to match the clock's unit.
                this.NextRecoveryTime += this.mRecoverySpeedSeconds * 1000;
            }
            // Ticks with no point due do not call back.
            if (remainStamina > 0 && this.mRecoveryCallback != null)
            {
                this.mRecoveryCallback(remainStamina);
            }
        }
    }
}
