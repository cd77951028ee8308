using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.modules.legal_gates {
  /// <summary>The GDPR consent gate's view: the player accepts or declines the collection of their data.</summary>
  public class GDPRConsentBinding : MonoBehaviour {
    [Serializable]
    public class GDPRConsentBindingPrefab : TagPrefab<GDPRConsentBinding> {}

    [SerializeField, NotNull] UIClickForwarder _accept, _decline;
    public UIClickForwarder accept => _accept;
    public UIClickForwarder decline => _decline;
  }
}
