/*
 * Cuts two holes into a tint image by placing two textures of a per-instance material, recomputing
 * their scale and offset from the hole RectTransforms every frame, also in edit mode. Awake must
 * run before Update because it creates the material copy and caches the tint RectTransform that
 * drawing uses.
 */
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.TLPLib.Extensions.unity_extensions;
using com.beltelor.TLPLib.Data;

namespace Assets.Code.UI {
  [ExecuteInEditMode]
  public class HolesMaterialMapper : MonoBehaviour, IMB_Update, IMB_Awake, IMB_OnEnable {
    const string FIRST_TEXTURE = "_MainTex";
    const string SECOND_TEXTURE = "_SecondTex";

    [SerializeField, NotNull, Help(AdvancedInspector.HelpType.Warning, "Holes must be parented to tintBackground")]
    RectTransform _firstHolePos;

    [SerializeField, NotNull, Help(AdvancedInspector.HelpType.Warning, "Holes must be parented to tintBackground")]
    RectTransform _secondHolePos;

    [SerializeField, NotNull]
    Material holeMaterial;

    [SerializeField, NotNull]
    Image tintBackground;

    Material material;

    RectTransform tintRectTransform;

    public void Awake() {
      tintRectTransform = (RectTransform) tintBackground.transform;
      // Working on a copy keeps the per-frame texture changes out of the shared holeMaterial
      // asset.
      material = new Material(holeMaterial);
      tintBackground.material = material;
    }

    public void Update() {
      var bgRect = this.tintRectTransform.rect;
      drawHole(FIRST_TEXTURE, _firstHolePos, bgRect);
      drawHole(SECOND_TEXTURE, _secondHolePos, bgRect);
    }

    void drawHole(string tex, RectTransform holeTransform, Rect bgRect) {
      var holeRect = holeTransform.rect;
      // The hole's rect is scaled by its local scale so a scaled hole object cuts a matching hole.
      holeRect.size = holeRect.size.multiply(holeTransform.localScale);

      if (holeTransform.gameObject.activeSelf) {
        // The texture is scaled by background size over hole size: a 1000x500 background and a
        // 100x100 hole give scale (10, 5).
        Vector2 textureScale = bgRect.size.divide(holeRect.size);
        // With the hole at local position 0 on x, bg width 1000 and hole width 100: (10 - 1) * (0
        // + 500 - 50) / (-1000 + 100) = 9 * 450 / -900 = -4.5.
        Vector2 textureOffset = (textureScale - Vector2.one).multiply(((Vector2) holeTransform.localPosition +
                                                                       bgRect.size / 2f -
                                                                       holeRect.size / 2f)
        .divide(-bgRect.size + holeRect.size));
        material.SetTextureOffset(tex, textureOffset);
        material.SetTextureScale(tex, textureScale);
      } else {
        // An inactive hole gets zero scale and offset for its texture.
        material.SetTextureOffset(tex, Vector2.zero);
        material.SetTextureScale(tex, Vector2.zero);
      }
    }

    /// <summary>
    /// Enabling redraws at once instead of waiting for the next Update.
    /// </summary>
    public void OnEnable() => Update();
  }
}
