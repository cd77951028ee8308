/*
 * Keeps a fuel counter stored in player prefs that regains one unit per fuelWait, up to maxFuel,
 * and reports full fuel once somethingEverPurchased is true. The constructor loads the stored fuel
 * and clamps it. It then starts a coroutine that wakes every second and adds fuel whenever a full
 * interval has passed since lastReFill. It also restarts that clock when fuel drops from full.
 * useFuel, gotFuel and fullRefill change the stored count and save it at once.
 */
using System;
using System.Collections;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using Assets.Code.Configuration;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Models
{
    public class AdvancedGameModel
    {

        private readonly IDisposableTracker tracker = new DisposableTracker();

        private const string PREFIX = "advanced|";
        public readonly IRxVal<int> currentFuel;

        public readonly int maxFuel;
        public readonly bool freeRefills;
        private readonly IRxRef<DateTime> lastReFill;
        private readonly PrefVal<int> _currentFuel;
        private readonly IRxVal<bool> somethingEverPurchased;
        private readonly Duration fuelWait;

        public AdvancedGameModel(AdvancedSettings gameConfig, IRxVal<bool> somethingEverPurchased)
        {
            this.somethingEverPurchased = somethingEverPurchased;
            maxFuel = gameConfig.maxFuel;
            fuelWait = gameConfig.fuelWait;
            freeRefills = gameConfig.freeRefills;
            _currentFuel = PrefVal.player.integer(PREFIX + "fuel", maxFuel);
            // Readers see maxFuel while anything has been purchased, but the stored count itself
            // is left unchanged.
            currentFuel = somethingEverPurchased.zip(_currentFuel, (a, b) => a ? maxFuel : b);

            if (_currentFuel.value > maxFuel)
            {
                _currentFuel.value = maxFuel;
            }

            lastReFill = PrefVal.player.dateTime(PREFIX + "lastRefill", new DateTime(2000, 1, 1));

            ASync.StartCoroutine(tick());

            _currentFuel.changes()
                .subscribe(tracker, t =>
                {
                    // Restarts the refill clock when the change pair is maxFuel then maxFuel - 1,
                    // so the first missing unit waits a full interval from that moment.
                    if (t._1 == maxFuel && t._2 == maxFuel - 1)
                    {
                        lastReFill.value = DateTime.Now;
                    }
                });
        }

        public bool rewardFuelOnWin { get { return false; } }

        static readonly WaitForSeconds oneSecond = new WaitForSeconds(1);
        IEnumerator tick()
        {

            while (true)
            {
                yield return oneSecond;
                while (_currentFuel.value < maxFuel)
                {
                    float leftWaitSeconds = fuelWait.seconds - Mathf.CeilToInt((float)(DateTime.Now - lastReFill.value).TotalSeconds);
                    if (leftWaitSeconds <= 0)
                    {
                        // Moves the clock forward by one interval rather than to now, so every
                        // missed interval adds a unit. With 600 s waits, 3 of 5 fuel and 1500 s
                        // elapsed, this loop adds two units and then stops at full.
                        lastReFill.value = lastReFill.value + new TimeSpan(0, 0, (int)fuelWait.seconds);
                        _currentFuel.value++;
                        _currentFuel.save();
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        public void useFuel()
        {
            if (somethingEverPurchased.value) return;
            _currentFuel.value--;
            _currentFuel.save();
        }

        public void gotFuel()
        {
            if (_currentFuel.value < maxFuel)
            {
                _currentFuel.value++;
                _currentFuel.save();
            }
        }

        public void fullRefill()
        {
            _currentFuel.value = maxFuel;
            _currentFuel.save();
        }

        public TimeSpan timeTillRefill()
        {
            return new TimeSpan(0, 0, (int)fuelWait.seconds) - (DateTime.Now - lastReFill.value);
        }
    }
}
