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
                if (notOnHp.Length == 0 && newHp > lastHp) events.invoke();
                foreach (var i in notOnHp)
                    if (i!= newHp && newHp > lastHp) events.invoke();
                lastHp = newHp;
            }
        }
    }
}
