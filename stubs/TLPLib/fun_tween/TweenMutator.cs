// Replacement of the library's fun_tween TweenMutator: sets a tweened value on its target, or adds it when relative.
namespace com.beltelor.TLPLib.Tween.fun_tween {
  public delegate void TweenMutator<in A, in T>(A value, T target, bool relative);
}
