/*
 * Fires its code events when a reported HP is higher than the previous report, unless the new
 * value is listed in notOnHp; the first report only records the baseline.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using Code.Cars.events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.PlayerCarEffects
{
    class CarEventOnHpGain : CarEventOnHpChange
    {
        [SerializeField, NotNull, CreateDerived] CodeEvent[] events = CodeEvent.empty;
        [SerializeField] int[] notOnHp;
        bool firstSet = true;
        uint lastHp;

        public override void onHpChanged(uint newHp)
        {
            if (firstSet)
            {
                lastHp = newHp;
                firstSet = false;
            }
            else
            {
                // Example: reports of 2 then 3 fire the events unless notOnHp contains 3; a drop
                // from 3 to 2 never fires.
                if (newHp > lastHp && System.Array.IndexOf(notOnHp, (int) newHp) < 0) events.invoke();
                lastHp = newHp;
            }
        }
    }
}
