using System.Collections;
using com.beltelor.TLPLib.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Blocks.ConsumableItems {
  /// <summary>The golden duck let out of its block: it lays its eggs one by one, then goes away.</summary>
  public class GoldenDuckBehaviour : MonoBehaviour {
    [SerializeField, NotNull] GameObject _eggPrefab;
    [SerializeField, NotNull] Transform _eggSpawnPoint;

    public void init(uint eggsToSpawn, Duration spawnRate) => StartCoroutine(layEggs(eggsToSpawn, spawnRate));

    IEnumerator layEggs(uint eggsToSpawn, Duration spawnRate) {
      for (var i = 0u; i < eggsToSpawn; i++) {
        yield return new WaitForSeconds(spawnRate.seconds);
        Instantiate(_eggPrefab, _eggSpawnPoint.position, Quaternion.identity);
      }
      Destroy(gameObject);
    }
  }
}
