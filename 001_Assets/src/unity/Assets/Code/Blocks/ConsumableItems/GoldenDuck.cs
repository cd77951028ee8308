/*
 * On placement, clones the configured duck behaviour prefab at this block's position. It
 * initialises the clone with the eggs-to-spawn and spawn rate of the current golden duck level,
 * then removes the placed block itself.
 */
using UnityEngine;
using Code.Blocks.MinecraftUpgradables;
using Assets.Blocks.ConsumableItems;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Extensions;

namespace Code.Blocks.ConsumableItems {
  public class GoldenDuck : Code.Blocks.Block {
    [SerializeField, NotNull] GoldenDuckBehaviourPrefab goldenDuck;

    protected override void invokeOnPlaced(BlockGridManager gridManager, MinecraftUpgradeModels models) {
      base.invokeOnPlaced(gridManager, models);
      var behaviour = goldenDuck.prefab.clone(position: transform.position);
      var levelData = models.consumables.goldenDuck.a.currentLevel.value.data;
      behaviour.init(
        levelData.eggsToSpawn, 
        levelData.spawnRate
      );
      // Only the cloned behaviour stays in the scene, so this block's work ends here.
      Destroy(gameObject);
    }
  }
}
