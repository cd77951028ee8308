// Replacement of the library's fun_tween SimpleSerializedEase: the eases a script can name in its serialized data.
namespace com.beltelor.TLPLib.Tween.fun_tween.serialization.eases {
  public enum SimpleSerializedEase {
    Linear, QuadIn, QuadOut, QuadInOut, CubicOut, SineInOut, ExpoInOut, BackOut, ElasticOut, BounceOut
  }
}
