using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.modules.camera_chase {
  /// <summary>A level event bringing the play camera back to the car from a chase.</summary>
  public class CameraResetChaseEvent : CodeEvent {
    static readonly Subject<CameraResetChaseEvent> subject = new Subject<CameraResetChaseEvent>();
    public static IObservable<CameraResetChaseEvent> onEvent_ => subject;

    [SerializeField] float _duration = 1f;

    public float duration => _duration;

    public override void onEvent() => subject.push(this);
  }
}
