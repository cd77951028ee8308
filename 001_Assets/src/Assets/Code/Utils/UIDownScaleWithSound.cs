using Assets.modules.module_sounds;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.Utils {
  /// <summary>
  /// A button's press feedback: while pressed (by the pointer, or by the game for a gamepad press) the object is
  /// scaled down, and the press plays the sound if there is one. Disabled, it gives no feedback.
  /// </summary>
  public class UIDownScaleWithSound : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField] float downScale = 0.9f;
    [SerializeField] SoundInfoOption sound;

    Vector3 upScale;
    bool down;

    public void pointerDown() {
      if (down) return;
      down = true;
      upScale = transform.localScale;
      transform.localScale = upScale * downScale;
      foreach (var s in sound.value) s.play();
    }

    public void pointerUp() {
      if (!down) return;
      down = false;
      transform.localScale = upScale;
    }

    public void OnPointerDown(PointerEventData eventData) => pointerDown();
    public void OnPointerUp(PointerEventData eventData) => pointerUp();
  }
}
