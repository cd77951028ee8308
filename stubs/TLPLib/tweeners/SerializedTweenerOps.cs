// Replacement of the library's fun_tween SerializedTweenerOps: what a serialized tweener needs to know of its value type
// and target besides the lerp: how to add two values, and how to read the value from the target.
namespace com.beltelor.TLPLib.Tween.fun_tween.serialization.tweeners {
  public static class SerializedTweenerOps {
    public delegate A Add<A>(A a1, A a2);
    public delegate A Extract<out A, in T>(T target);

    public static class Add {
      public static readonly Add<float> float_ = (a1, a2) => a1 + a2;
    }
  }
}
