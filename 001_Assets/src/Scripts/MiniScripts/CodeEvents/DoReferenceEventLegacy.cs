/*
 * On each trigger, searches the loaded scene for all active ReferenceEventLegacy objects and
 * invokes the code event of each one whose ID equals this ID.
 */
using Assets.modules.code_events.Events;
using Assets.MiniScripts.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents
{
    [AddComponentMenu("")]
    class DoReferenceEventLegacy : CodeEvent
    {
        [SerializeField] int ID;
        public override void onEvent()
        {
            var objects = FindObjectsOfType<ReferenceEventLegacy>();
            foreach (var obj in objects)
                if (obj.ID == ID) obj.codeEvent.invoke();
        }
    }
}
