/*
 * When the component is destroyed, invokes its code events first and then the UnityEvent; a null
 * UnityEvent is skipped.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.MiniScripts.Util
{
    class UnityEventOnDestroy : MonoBehaviour, IMB_OnDestroy
    {
        [SerializeField, NotNull, CreateDerived] CodeEvent[] codeEvents = CodeEvent.empty;
        [SerializeField] UnityEvent unityEvent;
        public void OnDestroy()
        {
            // OnDestroy also runs when the scene unloads, so these events fire then as well.
            codeEvents.invoke();
            if (unityEvent != null) 
            { 
                unityEvent.Invoke(); 
            }
        }
    }
}
