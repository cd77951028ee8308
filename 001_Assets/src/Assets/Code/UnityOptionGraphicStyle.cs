/*
 * A concrete, serializable UnityOption of GraphicStyle for fields set in the editor.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;

namespace Assets.Code {
  [Serializable]
  public class UnityOptionGraphicStyle : UnityOption<GraphicStyle> { }
}
