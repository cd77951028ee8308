#region

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Code.Extensions;
using Assets.Code.Spine;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

#endregion

namespace Assets.Code.Cars.Customizable {
/// <summary>
/// Spine renderer which supports 2 colors like sprites do.
/// </summary>
[ExecuteInEditMode]
public class ColorableFragmentsSpine : MonoBehaviour, IMB_Start {
  #region Nested type: SpineFragment

  [Serializable]
  public struct SpineFragment {
    [SpineSlot] public string targetSlot;
  }

  #endregion

  [SerializeField, NotNull] private SkeletonRenderer skeletonRenderer;

  [SerializeField, AdvancedInspector.Expandable(AlwaysExpanded = true)] private SpineFragment[] primaryColorFragments;

  [SerializeField, AdvancedInspector.Expandable(AlwaysExpanded = true)] private SpineFragment[] secondaryColorFragments;

  public void Start() {
    Spine2ColorHelper.set2ColorsMode(skeletonRenderer);
  }

  /// <summary>
  /// Changes colors of marked fragments for both the instance and the assigned data asset.
  /// </summary>
  /// <param name="primaryColor">Color for the primary color fragments.</param>
  /// <param name="secondaryColor">Color for the secondary color fragments.</param>
  /// <param name="materialFactory"></param>
  public void setColors(MaterialColorData primaryColor, MaterialColorData secondaryColor,
                        ICarMaterialFactory materialFactory) {
    ASync.NextFrame(
      () => {
        setColorToFragments(primaryColor, primaryColorFragments);
        setColorToFragments(secondaryColor, secondaryColorFragments);

        var coloredFragments = primaryColorFragments.Concat(secondaryColorFragments);
        setDefaultColorlToUncoloredSprites(coloredFragments);

        var materials = skeletonRenderer.skeletonDataAsset.atlasAssets
                                       .SelectMany(atlas => atlas.GetAtlas().pages.Select(page => (Material) page.rendererObject))
                                       .Distinct();
        skeletonRenderer.CustomMaterialOverride.Clear();
        skeletonRenderer.CustomMaterialOverride.addAll(materials.Select(originalMaterial => {
          // Spine takes materials from atlas, but changes its shader.
          // because of that, we need to keep original atlas textures, where
          // colorability data is stored. If we just take original sprite shader and assign original material
          // to is, it doesn't work, and if we just take original spine shader, we loose right sprite
          // colors. Changes between spine shader (ignoring incoming sprite colors) and sprite shader
          // (taking spite color)
          var newMaterial = UnityEngine.Object.Instantiate(materialFactory.spineMaterial);
          newMaterial.mainTexture = originalMaterial.mainTexture;
          return new KeyValuePair<Material, Material>(originalMaterial, newMaterial);
        }));
        // Make sure that better colors are rendered correctly.
        skeletonRenderer.LateUpdate();
      }
    );
  }

  private void setColorToFragments(MaterialColorData colorData, SpineFragment[] fragments) {
    foreach (var fragment in fragments) {
      var skeleton = skeletonRenderer.skeleton;

      if (skeleton != null) {
        var slot = skeleton.FindSlot(fragment.targetSlot);
        colorSlot(slot, colorData.overlay, colorData.multiply);
      }
    }
  }

  /// <summary>
  /// Sets white color to all non-customized fragments. This way don't need to worry for default skin assignment.
  /// </summary>
  private void setDefaultColorlToUncoloredSprites(IEnumerable<SpineFragment> coloredFragments) {
    var coloredSlots = coloredFragments.Select(a => a.targetSlot).ToImmutableArray();

    foreach (var slot in skeletonRenderer.skeleton.slots) {
      if (!coloredSlots.Contains(slot.data.name)) {
        colorSlot(slot, Color.clear, Color.white);
      }
    }
  }

  private static void colorSlot(Slot slot, Color overlay, Color multiply) {
    slot.Set2Colors(overlay, multiply);
  }

  public SpineFragment[] primaryColorFragments_ => primaryColorFragments;

  public SpineFragment[] secondaryColorFragments_ => secondaryColorFragments;
}
}
