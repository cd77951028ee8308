using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.camera_chase {
  /// <summary>A level event taking the play camera to a transform, which it follows until the chase is reset.</summary>
  public class CameraChaseEvent : CodeEvent {
    static readonly Subject<CameraChaseEvent> subject = new Subject<CameraChaseEvent>();
    public static IObservable<CameraChaseEvent> onEvent_ => subject;

    [SerializeField, NotNull] Transform _transformToChase;
    [SerializeField] float _duration = 1f;
    [SerializeField] float _zoom = -20f;

    public Transform transformToChase => _transformToChase;
    public float duration => _duration;
    public float zoom => _zoom;

    public override void onEvent() => subject.push(this);
  }
}
