using com.beltelor.LORVARELLib.Components;
using Spine;
using Spine.Unity;
using UnityEngine;
using JetBrains.Annotations;
using Assets.Code.Utils;
using Debug = UnityEngine.Debug;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Transformers {
  public class SeekingProjectileModule : MonoBehaviour {
    [SerializeField] [NotNull] Transform _shootingDirection;
    [SerializeField] [NotNull] Rigidbody2D _colliderTargetArea;

    public Transform shootingDirection => _shootingDirection;
    public Rigidbody2D colliderTargetArea => _colliderTargetArea;
  }
}
