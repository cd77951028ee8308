/*
 * A serializable, editor-set prefab reference typed to GoldenDuckBehaviour.
 */
using System;
using com.beltelor.TLPLib.Data;

namespace Assets.Blocks.ConsumableItems {
  [Serializable]
  public class GoldenDuckBehaviourPrefab : TagPrefab<GoldenDuckBehaviour> { }
}
