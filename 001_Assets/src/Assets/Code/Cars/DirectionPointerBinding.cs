using System;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>An arrow beside the car that points at a target; it fades by the target's distance.</summary>
  public class DirectionPointerBinding : MonoBehaviour {
    [Serializable]
    public class DirectionPointerBindingPrefab : TagPrefab<DirectionPointerBinding> { }

    [SerializeField, NotNull] SpriteRenderer[] _renderers = new SpriteRenderer[0];

    public void setAlpha(float alpha) {
      foreach (var spriteRenderer in _renderers) spriteRenderer.color = spriteRenderer.color.withAlpha(alpha);
    }
  }
}
