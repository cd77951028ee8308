/*
 * Deals damage when a code event fires: the passed GameObject's ObjectHealthManager gets AddHealth
 * with the negated serialized amount.
 */
using Assets.modules.code_events.Events;
using Assets.MiniScripts.Util;
using com.beltelor.TLPLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    class DealDamageObjectHealthManager : CodeEventGameObject
    {

        [SerializeField] int damageToDeal;

        ObjectHealthManager ohm;

        public override void onEvent(GameObject go)
        {
            // Looks the manager up again only when the target changes; a target without one leaves
            // ohm null and is skipped below.
            if(ohm == null || ohm.gameObject != go)
                ohm = go.GetComponent<ObjectHealthManager>();

            if (ohm) {
                ohm.AddHealth(-damageToDeal);
            }
        }
    }
}
