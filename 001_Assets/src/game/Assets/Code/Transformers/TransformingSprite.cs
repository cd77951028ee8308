/*
 * Holds two inspector-filled arrays of game objects, one for the untransformed state and one for
 * the transformed state.
 */
using com.beltelor.TLPLib.Components;
using Spine;
using Spine.Unity;
using UnityEngine;
using JetBrains.Annotations;

namespace Assets.Code.Transformers {
  public class TransformingSprite : MonoBehaviour {
    [NotNull] public GameObject[] untransformedGOs;
    [NotNull] public GameObject[] transformedGOs;
  }
}
