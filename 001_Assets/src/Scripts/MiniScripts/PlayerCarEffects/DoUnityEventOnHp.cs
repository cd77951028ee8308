/*
 * Invokes the UnityEvent each time the reported HP equals onHp, including repeated reports of the
 * same value. A negative onHp never matches, because the int and uint are compared as long.
 */
using Assets;
using Code.Cars.events;
using com.beltelor.TLPLib;
using UnityEngine;

namespace Assets.MiniScripts.PlayerCarEffects
{
    class DoUnityEventOnHp : CarEventOnHpChange
    {
        [SerializeField] int onHp;
        [SerializeField] UnityEngine.Events.UnityEvent evt;
        public override void onHpChanged(uint newHp)
        {
            if (onHp == newHp)
                evt?.Invoke();
        }
    }
}
