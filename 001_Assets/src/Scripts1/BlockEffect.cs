/*
 * Plays a one-shot effect: on Start it fires the configured events and schedules its own
 * destruction after the duration, and any destruction then raises onEffectEnd.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  public class BlockEffect : MonoBehaviour, IMB_Start, IMB_OnDestroy {
    [SerializeField, CreateDerived, NotNull]
    CodeEvent[] onStart = CodeEvent.empty;

    [SerializeField, FormerlySerializedAs("duration")]
    float _duration = 1;

    public float duration { get { return _duration; } }

    public void Start() {
      onStart.invoke();
      // The timer starts here, so the duration counts from Start, not from instantiation.
      Destroy(gameObject, _duration);
    }

    public event Action onEffectEnd;

    public void OnDestroy() {
      onEffectEnd?.Invoke();
    }
  }
}
