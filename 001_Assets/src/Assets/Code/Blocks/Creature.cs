/*
 * A creature component that joins a static tracker of enabled instances and, when a spawner
 * created it, reports back to that spawner on disable so the spawner's count and set of live
 * creatures stay in step. Its colliders are gathered lazily from the body transform on first read.
 * The creature type has a byte-based serializer for saved data.
 */
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  public class Creature : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    public static class CreatureType_ {
      /// <summary>
      /// Reads cast the byte to CreatureType and pass it through EnumUtils.checkOpt, and writes
      /// store the enum's byte value.
      /// </summary>
      public static readonly ISerializedRW<CreatureType> rw = SerializedRW.byte_.map(
        bite => EnumUtils.checkOpt((CreatureType) bite),
        cType => (byte) cType
      );
    }

    /// <summary>
    /// Saved as the byte of each member's position, 0 to 7 here, so inserting or reordering members
    /// changes what stored bytes mean.
    /// </summary>
    public enum CreatureType : byte { Chicken, Cow, Creeper, DogCat, Pig, Sheep, Skeleton, GoldenDuck }


    public static readonly ActiveInstanceTracker<Creature> instances = new ActiveInstanceTracker<Creature>();

    [SerializeField]
    CreatureType _type;

    [NotNull, SerializeField, FormerlySerializedAs("bodyTransform")]
    Transform _bodyTransform;

    [CreateDerived, SerializeField, FormerlySerializedAs("dieEvt")]
    CodeEvent[] _dieEvt;

    /// <summary>
    /// Cached after the first read of allColliders, so colliders added or removed under the body
    /// afterwards are not reflected.
    /// </summary>
    readonly LazyVal<ImmutableArray<Collider2D>> _allColliders;
    public ImmutableArray<Collider2D> allColliders {
      get { return _allColliders.strict; }
    }

    Option<CreatureSpawner> _creatureSpawnerRef = F.none_;

    /// <summary>
    /// The lazy value is built here because a field initializer cannot reference the instance
    /// member bodyTransform.
    /// </summary>
    public Creature() {
      _allColliders = F.lazy(() => 
        bodyTransform.GetComponentsInChildren<Collider2D>().ToImmutableArray()
      );
    }

    /// <summary>
    /// Call this right after instantiating the Creature otherwise counter will go out of sync
    /// </summary>
    public void setCreatureSpawnerRef(CreatureSpawner reference) { _creatureSpawnerRef = F.some(reference); }

    public void OnEnable() { instances.onEnable(this); }
    /// <summary>
    /// Unity also calls OnDisable before destroying an enabled object, so destruction runs the
    /// spawner bookkeeping too; a creature with no spawner reference only leaves the tracker.
    /// </summary>
    public void OnDisable() {
      instances.onDisable(this);
      foreach (var cs in _creatureSpawnerRef) {
        cs.decrementCount();
        cs.removeSpawnedCreature(this);
      }
    }

    public CreatureType type => _type;
    public Transform bodyTransform => _bodyTransform;
    public CodeEvent[] dieEvt => _dieEvt;
    public Option< CreatureSpawner > creatureSpawnerRef => _creatureSpawnerRef;
  }
}
