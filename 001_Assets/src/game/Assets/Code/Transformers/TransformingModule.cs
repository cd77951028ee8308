/*
 * Groups inspector references for a transforming object: a target-area Rigidbody2D, a
 * transformation SkeletonAnimation and a direction transform.
 */
using JetBrains.Annotations;
using UnityEngine;
using Spine.Unity;

namespace Assets.Code.Transformers {
  public class TransformingModule : MonoBehaviour {
      [NotNull] public Rigidbody2D colliderTargetArea;
      [NotNull] public SkeletonAnimation transformationAnimation;
      [NotNull] public Transform nonSeekingDirection;
  }
}
