/*
 * Non-generic [Serializable] subclass of UnityOption for an optional HealthBinding field.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;

namespace Code.Screens.PlayUI {
  [Serializable]
  public class UnityOptionHealthBinding : UnityOption<HealthBinding> { }
}
