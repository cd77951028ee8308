// Replacement of the framework's SweetPricingGroupOption: a sweet-pricing group that may be left unset in the editor.
using System;
using com.beltelor.TLPLib.unity_serialization;

namespace com.beltelor.LORVARELGame.Purchases.sweet_pricing {
  [Serializable]
  public class SweetPricingGroupOption : UnityOption<SweetPricingGroup> { }
}
