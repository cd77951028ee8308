using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    /// <summary>Code events that a DoReferenceEventLegacy with the same ID runs.</summary>
    [AddComponentMenu("")]
    class ReferenceEventLegacy : MonoBehaviour
    {
        public int ID;
        [NotNull, AdvancedInspector.CreateDerived] public CodeEvent[] codeEvent = CodeEvent.empty;
    }
}
