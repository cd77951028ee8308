/*
 * Moves a shared integer one point at a time toward a target, spreading the steps evenly over a
 * duration. It raises ping before each step, and raises done on every update call that finds the
 * target already reached.
 */
using System;
using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace Assets.Code.Currency {
    public class TimerData {
        public event Action ping, done;
        private readonly int target;
        private readonly float rate; // Seconds per one point.
        private readonly Ref<int> currentValue;
        private float delta;

        public TimerData (Ref<int> currentValue, int target, float timerDuration = 2f) {
            this.currentValue = currentValue;
            this.target = target;
            delta = 0;
            // Gives seconds per point; for example, going from 0 to 10 over 2f gives 0.2 s per
            // point.
            rate = timerDuration / Mathf.Abs( currentValue.value - target );
        }

        ///<summary>Returns true when timer is done, otherwise false.</summary>
        public bool update() {
            if ( currentValue.value == target ) {
                done?.Invoke();
                return true;
            }

            delta += Time.deltaTime;

            // Catches up after long frames: with delta 0.5 and rate 0.2, the loop takes two steps
            // and carries 0.1 into the next call.
            while ( delta > rate && currentValue.value != target ) {
                ping?.Invoke();
                currentValue.value += Math.Sign( target - currentValue.value );
                delta -= rate;
            }

            return false;
        }
    }
}
