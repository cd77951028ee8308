/*
 * Lets a serialized tween animate BlockLightManager.globalLightValue as a float.
 */
using com.beltelor.TLPLib.Tween.fun_tween;
using com.beltelor.TLPLib.Tween.fun_tween.serialization.tweeners;
using UnityEngine;

namespace Code.Blocks.tweens {
  /// <summary>
  /// The empty menu path hides it from the Add Component menu.
  /// </summary>
  [AddComponentMenu("")]
  public class BlockLightManager_GlobalLightValue : SerializedTweener<float, BlockLightManager> {
    /// <summary>
    /// Relative tweens add the value to the current light value; absolute tweens overwrite it.
    /// </summary>
    static readonly TweenMutator<float, BlockLightManager> mutator = ((value, target, relative) => {
      if (relative) target.globalLightValue += value;
      else target.globalLightValue = value;
    });

    public BlockLightManager_GlobalLightValue() : base(
      TweenOps.float_,
      SerializedTweenerOps.Add.float_,
      new SerializedTweenerOps.Extract<float, BlockLightManager>(bm => bm.globalLightValue),
      mutator, 1) { }
  }
}
