/*
 * Serializable optional reference to a BlockPlacingTutorial component, for use in inspector
 * fields.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;

namespace Code.Blocks {
  [Serializable]
  public class UnityOptionBlockPlacingTutorial : UnityOption<BlockPlacingTutorial> { }
}
