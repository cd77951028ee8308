/*
 * Disables the first Collider2D on the GameObject its event receives; an object without one is
 * left unchanged.
 */
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO
{
    class TurnOffCollidingObjectCollider : CodeEventGameObject
    {
        public override void onEvent(GameObject go)
        {
            var c = go.GetComponent<Collider2D>();
            if (c != null)
                c.enabled = false;
        }
    }
}
