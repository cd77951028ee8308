using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.modules.camera_chase {
  /// <summary>A level event moving the play camera to an offset from the car, smoothly over a duration.</summary>
  public class MoveCameraOffsetOverTime : CodeEvent {
    static readonly Subject<MoveCameraOffsetOverTime> subject = new Subject<MoveCameraOffsetOverTime>();
    public static IObservable<MoveCameraOffsetOverTime> onEvent_ => subject;

    [SerializeField] Vector3 _offset;
    [SerializeField] float _duration = 1f;

    public Vector3 offset => _offset;
    public float duration => _duration;

    public override void onEvent() => subject.push(this);
  }
}
