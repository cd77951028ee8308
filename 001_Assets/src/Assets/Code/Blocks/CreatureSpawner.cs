/*
 * Spawns random creature prefabs near the player on a repeating timer while the day cycle is in a
 * chosen state, keeping a count and a set of its live creatures. spawnCreature links each new
 * creature back to this spawner, and that creature's OnDisable later calls decrementCount and
 * removeSpawnedCreature. killCreatures fires each live creature's death events and empties the set
 * without changing the count.
 */
using System;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  public class CreatureSpawner : MonoBehaviour {
    [SerializeField, FormerlySerializedAs("state")]
    DayCycle.State _runOn;

    [SerializeField]
    DayCycle.StateOption _killUponState;

    [SerializeField, NotNull, NonEmpty]
    Creature[] creatures;

    [SerializeField]
    uint maxSpawnedCreatures;

    [SerializeField]
    float spawnTimer;

    [SerializeField]
    float distanceFromPlayer;

    [SerializeField]
    float distanceToSpawn;

    /// <summary>
    /// A fresh random GUID is made when the component is created; guid rebuilds it from these 16
    /// bytes, and the inspector validation requires it to be unique among spawners.
    /// </summary>
    [SerializeField, NotNull, NonEmpty, UniqueValue(nameof(CreatureSpawner)), HideInInspector]
    byte[] _guid = Guid.NewGuid().ToByteArray();

    [Inspect, UsedImplicitly]
    public Guid guid { get { return new Guid(_guid); } }

    /// <summary>
    /// Kept apart from the set: it rises in spawnCreature and falls only when a creature disables,
    /// so killCreatures leaves it unchanged.
    /// </summary>
    [Inspect, ReadOnly]
    int count;

    ImmutableHashSet<Creature> _spawnedCreatures = ImmutableHashSet<Creature>.Empty;
    public ImmutableHashSet<Creature> spawnedCreatures => _spawnedCreatures;

    Rng rng = Rng.now;

    public void decrementCount() { count--; }

    public void removeSpawnedCreature(Creature creature) {
      _spawnedCreatures = _spawnedCreatures.Remove(creature);
    }

    /// <summary>
    /// The loop walks the immutable set held when it started, so if a death event disables a
    /// creature and removeSpawnedCreature replaces the field, enumeration is not disturbed.
    /// </summary>
    public void killCreatures() {
      foreach (var creature in _spawnedCreatures) {
        creature.dieEvt.invoke();
      }
      _spawnedCreatures = ImmutableHashSet<Creature>.Empty;
    }

    /// <summary>
    /// DayCycle calls this each time it enters runOn. The callback returns whether the state still
    /// matches, as the repeating timer's continue signal. For example, with a cap of 3 and count at
    /// 3, no tick spawns until a creature disables.
    /// </summary>
    public void start(Fn<DayCycle.State> getCurrentState, BlockGridManager manager) {
      ASync.EveryXSeconds(spawnTimer, this, () => {
        var equals = _runOn == getCurrentState();
        if (
          equals &&
          count < maxSpawnedCreatures &&
          manager.getMonsterSpawnPosition(distanceFromPlayer, distanceToSpawn)
            .valueOut(out var spawnPosition)
        ) spawnCreature(creatures.random(ref rng).get, spawnPosition);
        return equals;
      });
    }

    public void spawnCreature(Creature prefab, Vector2 position) {
      // Instantiate runs an active prefab's OnEnable at once, so the creature is in its tracker
      // before the spawner reference is set on the next line.
      var spawnedCreature = Instantiate(prefab, position, Quaternion.identity);
      spawnedCreature.setCreatureSpawnerRef(this);
      spawnedCreature.transform.SetParent(transform);
      _spawnedCreatures = _spawnedCreatures.Add(spawnedCreature);
      count++;
    }

    public DayCycle.State runOn => _runOn;
    public DayCycle.StateOption killUponState => _killUponState;
    public Creature[] creatures_ => creatures;
  }
}
