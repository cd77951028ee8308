/*
 * Wraps the raw upgradables for tools, car stats and consumables into upgrade models built with
 * `UpgradeModel.a`. It derives two shared views from them: a reactive creature spawn roster that
 * follows the spawner's current level, and a non-empty list of the eight non-consumable upgrades
 * converted to a common generic model. Consumables keep their block type through
 * `WithBlockType.withA`, which replaces only the payload. `getToolsUpgradeModel` maps a mining
 * tool enum value to its own model field.
 */
using System.Collections.Immutable;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Reactive;

namespace Code.Blocks.MinecraftUpgradables {
  public class MinecraftUpgradeModels {
    public readonly UpgradeModel<BackpackUpgradeData, BackpackUpgradeDataWithPrice> backpack;
    public readonly UpgradeModel<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice> carSpeed;
    public readonly UpgradeModel<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice> carJumpHeight;
    public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> pickaxe;
    /// <summary>
    /// The five mining tools share the `MiningSpeedData` types, which lets `getToolsUpgradeModel`
    /// return any of them under one return type.
    /// </summary>
    public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> axe;
    public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> shovel;
    public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> waterBucket;
    public readonly UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> lavaBucket;
    /// <summary>
    /// Built in the constructor in a fixed order: backpack, car speed, car jump height, pickaxe,
    /// axe, shovel, water bucket, lava bucket.
    /// </summary>
    public readonly NonEmpty<ImmutableArray<Tool>> tools;
    public readonly Consumables consumables;
    /// <summary>
    /// This is a reactive value. It is recomputed from the spawner upgradable whenever the spawner
    /// model's current level changes.
    /// </summary>
    public readonly IRxVal<NonEmpty<ImmutableArray<Creature>>> creatureSpawnRoster;
    
    public MinecraftUpgradeModels(
      UpgradableBackpack backpack,
      UpgradableCarSpeed carSpeed,
      UpgradableCarJumpHeight carJumpHeight,
      UpgradablePickaxe pickaxe,
      UpgradableAxe axe,
      UpgradableShovel shovel,
      UpgradableWaterBucket waterBucket,
      UpgradableLavaBucket lavaBucket,

      WithBlockType<UpgradableTnt> tnt,
      WithBlockType<UpgradableNuke> nuke,
      WithBlockType<UpgradableWaterBomb> waterBomb,
      WithBlockType<UpgradableLavaBomb> lavaBomb,
      WithBlockType<UpgradableGoldenDuck> goldenDuck,
      WithBlockType<UpgradableCreatureSpawner> creatureSpawner,
      WithBlockType<UpgradableRocket> rocket,
      WithBlockType<UpgradableDrill> drill,
      WithBlockType<UpgradableSponge> sponge,
      WithBlockType<UpgradableTurret> turret,
      WithBlockType<UpgradableLaser> laser
    ) {
      this.backpack = UpgradeModel.a<BackpackUpgradeData, BackpackUpgradeDataWithPrice>(backpack);
      this.carSpeed = UpgradeModel.a<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice>(carSpeed);
      this.carJumpHeight = UpgradeModel.a<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice>(carJumpHeight);
      this.pickaxe = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(pickaxe);
      this.axe = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(axe);
      this.shovel = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(shovel);
      this.waterBucket = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(waterBucket);
      this.lavaBucket = UpgradeModel.a<MiningSpeedData, MiningSpeedDataWithPrice>(lavaBucket);

      // Each `withA` call keeps the block type of the incoming `WithBlockType` and swaps its
      // payload for the built model. Drill is built with the Rocket data types, which is why both
      // expose the same level fields to `BlockAnihilator`.
      this.consumables = new Consumables(
        tnt.withA(UpgradeModel.a<TntUpgradeData, TntUpgradeDataWithPrice>(tnt.a)),
        nuke.withA(UpgradeModel.a<NukeUpgradeData, NukeUpgradeDataWithPrice>(nuke.a)),
        waterBomb.withA(UpgradeModel.a<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice>(waterBomb.a)),
        lavaBomb.withA(UpgradeModel.a<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice>(lavaBomb.a)),
        goldenDuck.withA(UpgradeModel.a<GoldenDuckUpgradeData, GoldenDuckUpgradeDataWithPrice>(goldenDuck.a)),
        creatureSpawner.withA(UpgradeModel.a<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice>(creatureSpawner.a)),
        rocket.withA(UpgradeModel.a<RocketUpgradeData, RocketUpgradeDataWithPrice>(rocket.a)),
        drill.withA(UpgradeModel.a<RocketUpgradeData, RocketUpgradeDataWithPrice>(drill.a)),
        sponge.withA(UpgradeModel.a<SpongeUpgradeData, SpongeUpgradeDataWithPrice>(sponge.a)),
        turret.withA(UpgradeModel.a<TurretUpgradeData, TurretUpgradeDataWithPrice>(turret.a)),
        laser.withA(UpgradeModel.a<LaserUpgradeData, LaserUpgradeDataWithPrice>(laser.a))
      );

      // The mapping uses the model's level index, but asks the raw upgradable `creatureSpawner.a`,
      // not the model, for the roster.
      creatureSpawnRoster = consumables.creatureSpawner.a.currentLevel.map(
        level => creatureSpawner.a.creatureSpawnRoster(level.levelIndex)
      );

      // This null is passed as the visual for all eight generic conversions below.
      UpgradeDataWithVisual noVisual = null;
      // Each model is converted to the generic `UpgradeDataWithVisual` form, so that tools of
      // different data types fit one array. The cast to `Tool` uses its implicit conversion. The
      // array literal always has eight items, so `toNonEmpty().get` always finds a value.
      tools = ImmutableArray.Create(
        (Tool) this.backpack.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<BackpackUpgradeData, BackpackUpgradeDataWithPrice, UpgradeDataWithVisual>(this.backpack.upgradable, noVisual)
        ),
        (Tool) this.carSpeed.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<CarSpeedUpgradeData, CarSpeedUpgradeDataWithPrice, UpgradeDataWithVisual>(this.carSpeed.upgradable, noVisual)
        ),
        (Tool) this.carJumpHeight.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<CarJumpHeightUpgradeData, CarJumpHeightUpgradeDataWithPrice, UpgradeDataWithVisual>(this.carJumpHeight.upgradable, noVisual)
        ),
        (Tool) this.pickaxe.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.pickaxe.upgradable, noVisual)
        ),
        (Tool) this.axe.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.axe.upgradable, noVisual)
        ),
        (Tool) this.shovel.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.shovel.upgradable, noVisual)
        ),
        (Tool) this.waterBucket.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.waterBucket.upgradable, noVisual)
        ),
        (Tool) this.lavaBucket.toGeneric<UpgradeDataWithVisual, LevelData<UpgradeDataWithVisual>>(
          Upgradable.toGeneric<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(this.lavaBucket.upgradable, noVisual)
        )
      ).toNonEmpty().get;
    }

    /// <summary>
    /// Returns the very model instance stored in the matching field, not the generic wrapper held
    /// in `tools`.
    /// </summary>
    public UpgradeModel<MiningSpeedData, MiningSpeedDataWithPrice> getToolsUpgradeModel(MiningTools.MiningTool miningTool) {
      switch (miningTool) {
        case MiningTools.MiningTool.Pickaxe:
          return pickaxe;
        case MiningTools.MiningTool.Axe:
          return axe;
        case MiningTools.MiningTool.Shovel:
          return shovel;
        case MiningTools.MiningTool.WaterBucket:
          return waterBucket;
        case MiningTools.MiningTool.LavaBucket:
          return lavaBucket;
        default:
          // Any enum value other than the five listed throws, including values added to
          // `MiningTool` later.
          throw new System.ArgumentOutOfRangeException(nameof(miningTool), miningTool, null);
      }
    }
  }
}
