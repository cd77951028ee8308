// Replacement of the library's SwipeMonoBehaviour: a touch area that tells the swipes made across it.
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.TLPLib.Components.Swiping {
  public enum SwipeDirection : byte { Left, Right, Up, Down }

  /// <summary>
  /// Pushes a swipe when a press on this object is let go at least <see cref="minSwipeDistance"/> pixels away from
  /// where it started; its direction is the main one of the movement (a finger moving left swipes Left).
  /// </summary>
  public class SwipeMonoBehaviour : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] float minSwipeDistance = 50;

    readonly Subject<SwipeDirection> _swipe = new Subject<SwipeDirection>();
    public IObservable<SwipeDirection> swipe => _swipe;

    Vector2 pressedAt;

    public void OnPointerDown(PointerEventData eventData) => pressedAt = eventData.position;

    public void OnPointerUp(PointerEventData eventData) {
      var moved = eventData.position - pressedAt;
      if (moved.magnitude < minSwipeDistance) return;
      _swipe.push(
        Mathf.Abs(moved.x) >= Mathf.Abs(moved.y)
          ? (moved.x < 0 ? SwipeDirection.Left : SwipeDirection.Right)
          : (moved.y < 0 ? SwipeDirection.Down : SwipeDirection.Up)
      );
    }
  }
}
