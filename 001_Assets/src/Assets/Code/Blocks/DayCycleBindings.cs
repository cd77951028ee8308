/*
 * Serialized day cycle settings: durations for day, night and each transition, plus the spawners
 * the cycle starts and clears; MinecraftLevel holds one and DayCycle reads it.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  [Serializable]
  public class DayCycleBindings {
    /// <summary>
    /// FormerlySerializedAs keeps data saved under the old unprefixed names loading into these
    /// fields.
    /// </summary>
    [SerializeField, FormerlySerializedAs("dayDuration")]
    float _dayDuration;

    [SerializeField, FormerlySerializedAs("nightDuration")]
    float _nightDuration;

    [SerializeField, FormerlySerializedAs("transitionDuration")]
    float _transitionDuration;

    [SerializeField, NotNull, FormerlySerializedAs("creatureSpawners")]
    CreatureSpawner[] _creatureSpawners;

    public float dayDuration => _dayDuration;
    public float nightDuration => _nightDuration;
    public float transitionDuration => _transitionDuration;
    public CreatureSpawner[] creatureSpawners => _creatureSpawners;
  }
}
