using AdvancedInspector;
using Assets.modules.code_events.Events;
using Code.Cars.events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.PlayerCarEffects
{
    class CarEventOnHpLoss : CarEventOnHpChange
    {
        [SerializeField, NotNull, CreateDerived] CodeEvent[] events = CodeEvent.empty;
        [SerializeField] int[] notOnHp;
        uint lastHp;

        public override void onHpChanged(uint newHp)
        {
            if (notOnHp.Length == 0 && newHp < lastHp) events.invoke();
            foreach (var i in notOnHp) if (i != newHp && newHp < lastHp) events.invoke();
            lastHp = newHp;
        }
    }
}
