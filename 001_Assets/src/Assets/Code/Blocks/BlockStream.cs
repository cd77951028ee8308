/*
 * Spawns copies of a block prefab at its own position and keeps a static registry of enabled
 * streams. OnEnable and OnDisable add and remove the stream from instances, so only enabled
 * streams are listed. spawnTime is exposed for callers that time the spawns.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.Serialization;

namespace Code.Blocks {
  public class BlockStream : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    [SerializeField] private Block spawn;
    [SerializeField, FormerlySerializedAs("spawnTime")]
    private float _spawnTime;
    public float spawnTime => _spawnTime;

    /// <summary>
    /// The copy has no rotation and is parented under this stream's transform.
    /// </summary>
    public void spawnBlock() => 
      Instantiate(spawn, transform.position, Quaternion.identity, transform);

    public static readonly ActiveInstanceTracker<BlockStream> instances = 
      new ActiveInstanceTracker<BlockStream>();

    public void OnEnable() => 
      instances.onEnable(this);
    public void OnDisable() => 
      instances.onDisable(this);
  }
}
