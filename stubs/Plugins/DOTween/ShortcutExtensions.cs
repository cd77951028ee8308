// Stand-in for DOTween's shortcut tweens on engine objects: position, scale and rotation of transforms, the anchored
// position of UI rectangles, the colour and alpha of UI graphics. The object tweened is the tween's target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public static class ShortcutExtensions {
    static Tweener tween<T>(Object target, System.Func<T> getter, System.Action<T> setter, T end, float duration, System.Func<T, T, float, T> lerp) =>
      DOTween.add(new ValueTweener<T>(target, getter, setter, end, duration, lerp));

    static Tweener vector(Object target, System.Func<Vector3> getter, System.Action<Vector3> setter, Vector3 end, float duration) =>
      tween(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);

    static Tweener number(Object target, System.Func<float> getter, System.Action<float> setter, float end, float duration) =>
      tween(target, getter, setter, end, duration, (a, b, t) => a + (b - a) * t);

    static Tweener rotation(Object target, System.Func<Quaternion> getter, System.Action<Quaternion> setter, Quaternion end, float duration) =>
      tween(target, getter, setter, end, duration, Quaternion.Slerp);

    /// <summary>
    /// The snapping argument is ignored here, in DOLocalMove, DOLocalMoveX, DOLocalMoveY and in
    /// DOAnchorPos, so tweened values are never rounded. DOTween instead rounds them to whole
    /// numbers when snapping is true.
    /// </summary>
    public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
      vector(target, () => target.position, v => target.position = v, endValue, duration);

    public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
      vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);

    public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
      number(target, () => target.localPosition.x, x => {
        var p = target.localPosition;
        target.localPosition = new Vector3(x, p.y, p.z);
      }, endValue, duration);

    public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
      number(target, () => target.localPosition.y, y => {
        var p = target.localPosition;
        target.localPosition = new Vector3(p.x, y, p.z);
      }, endValue, duration);

    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
      vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

    public static Tweener DOScale(this Transform target, float endValue, float duration) =>
      DOScale(target, Vector3.one * endValue, duration);

    public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
      rotation(target, () => target.rotation, q => target.rotation = q, Quaternion.Euler(endValue), duration);

    public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
      rotation(target, () => target.localRotation, q => target.localRotation = q, Quaternion.Euler(endValue), duration);

    public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
      rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration);

    public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
      tween(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, t) => a + (b - a) * t);

    public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
      tween(target, () => target.color, c => target.color = c, endValue, duration, (a, b, t) => a + (b - a) * t);

    /// <summary>Tweens the alpha only; the tween's values are colours of which only alpha is used.</summary>
    public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
      tween(target, () => target.color, c => {
        var color = target.color;
        color.a = c.a;
        target.color = color;
      }, new Color(0, 0, 0, endValue), duration, (a, b, t) => a + (b - a) * t);

    /// <summary>Tweens the alpha of the material's main colour only.</summary>
    public static Tweener DOFade(this Material target, float endValue, float duration) =>
      tween(target, () => target.color, c => {
        var color = target.color;
        color.a = c.a;
        target.color = color;
      }, new Color(0, 0, 0, endValue), duration, (a, b, t) => a + (b - a) * t);
  }
}
