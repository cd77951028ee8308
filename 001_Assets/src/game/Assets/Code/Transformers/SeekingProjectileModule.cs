/*
 * Holds two inspector-assigned references, a shooting-direction transform and a target-area
 * Rigidbody2D, and exposes them as read-only properties so other code can read them but not
 * replace them.
 */
using com.beltelor.TLPLib.Components;
using Spine;
using Spine.Unity;
using UnityEngine;
using JetBrains.Annotations;
using Assets.Code.Utils;
using Debug = UnityEngine.Debug;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Transformers {
  public class SeekingProjectileModule : MonoBehaviour {
    [SerializeField] [NotNull] Transform _shootingDirection;
    [SerializeField] [NotNull] Rigidbody2D _colliderTargetArea;

    public Transform shootingDirection => _shootingDirection;
    public Rigidbody2D colliderTargetArea => _colliderTargetArea;
  }
}
