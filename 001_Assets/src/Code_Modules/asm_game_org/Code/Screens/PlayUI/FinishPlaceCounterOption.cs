/*
 * Non-generic [Serializable] subclass of UnityOption for an optional FinishPlaceCounter field.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;

namespace Assets.Code.Screens.PlayUI {
  [Serializable]
  public class FinishPlaceCounterOption : UnityOption<FinishPlaceCounter> { }
}
