/*
 * Paints every listed renderer with one colour, setting the material colour on left-side entries
 * and the colour property directly on right-side ones.
 */
using Assets.Code.Screens;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class Colorable : MonoBehaviour {
    [SerializeField, NotNull, NonEmpty]
    ColoringScreenBinding.UnityEitherRenderers[] renderers;

    public void setColor(Color color) {
      foreach (var eitherRenderer in renderers) {
        var either = eitherRenderer.value;
        if (either.isLeft) either.__unsafeGetLeft.material.color = color;
        else either.__unsafeGetRight.color = color;
      }
    }
  }
}
