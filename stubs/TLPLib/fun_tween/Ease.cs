// Replacement of the library's fun_tween Ease: maps the linear progress of a tween (0 to 1) to the eased one.
namespace com.beltelor.TLPLib.Tween.fun_tween {
  public delegate float Ease(float t);
}
