// Replacement of the library's fun_tween SerializedEase: an ease chosen in a script's serialized data.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween.serialization.eases {
  [Serializable]
  public class SerializedEase {
    [SerializeField] SimpleSerializedEase _simple;

    public SerializedEase(SimpleSerializedEase simple) { _simple = simple; }

    public Ease ease {
      get {
        switch (_simple) {
          case SimpleSerializedEase.Linear: return Eases.linear;
          case SimpleSerializedEase.QuadIn: return Eases.quadIn;
          case SimpleSerializedEase.QuadOut: return Eases.quadOut;
          case SimpleSerializedEase.QuadInOut: return Eases.quadInOut;
          case SimpleSerializedEase.CubicOut: return Eases.cubicOut;
          case SimpleSerializedEase.SineInOut: return Eases.sineInOut;
          case SimpleSerializedEase.ExpoInOut: return Eases.expoInOut;
          case SimpleSerializedEase.BackOut: return Eases.backOut;
          case SimpleSerializedEase.ElasticOut: return Eases.elasticOut;
          case SimpleSerializedEase.BounceOut: return Eases.bounceOut;
          default: throw new ArgumentOutOfRangeException(nameof(_simple), _simple, null);
        }
      }
    }
  }
}
