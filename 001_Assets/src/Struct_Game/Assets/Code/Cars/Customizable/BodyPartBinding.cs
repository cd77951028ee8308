/*
 * Ties a car part to a BodyType chosen in the inspector, reports it as the part's general type,
 * and stores whether the body has an open roof.
 */
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars.Customizable {
  public class BodyPartBinding : CarPartBinding {
    [SerializeField] [NotNull] BodyType _type;
    public BodyType specificType => _type;

    public override CarPartType type => specificType;
    [SerializeField] bool _hasOpenRoof;
    public bool hasOpenRoof => _hasOpenRoof;
  }
}
