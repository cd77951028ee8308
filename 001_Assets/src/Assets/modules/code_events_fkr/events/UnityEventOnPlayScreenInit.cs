/*
 * On Awake, registers a callback that runs the configured code events and then the UnityEvent once
 * the play screen reports it is initialized; if neither is configured, it only logs a warning.
 */
using Assets.Code.Screens;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Logger;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace Assets.modules.code_events_fkr.events {
  public class UnityEventOnPlayScreenInit : MonoBehaviour, IMB_Awake {
    [SerializeField, NotNull, AdvancedInspector.CreateDerived]
    private CodeEvent[] codeEvent = CodeEvent.empty;
    [SerializeField, FormerlySerializedAs("onPlayScreenInit")]
    private UnityEvent unityEvent;

    public void Awake() {
      if (unityEvent == null && !codeEvent.isSet()) {
        if (Log.d.isWarn())
          Log.d.warn($"{nameof(UnityEventOnPlayScreenInit)} no events "+
                      $"are set for gameobject '{name}'!");
      }
      else {
        // Registration happens once per Awake, and the callback ignores the argument it is given.
        PlayScreen.onPlayScreenInitialized(_ => {
          codeEvent.invoke();
          unityEvent.Invoke();
        });
      }
    }
  }
}
