using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Endless;
using Assets.modules.code_events.Events;
using Assets.Code.Utils;
using Code.Blocks;
using Code.Blocks.ConsumableItems;
using Code.Blocks.MinecraftUpgradables;
using Code.Blocks.tweens;
using Code.LevelBlocks;
using com.beltelor.TLPLib.Components.Forwarders;
using com.beltelor.TLPLib.Tween.fun_tween.serialization.manager;
using com.beltelor.TLPLib.Data;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Code.Blocks.MiningTools;

namespace Host {
  /// <summary>
  /// The block-mining ("minecraft") world, which a test makes of the first world (<see cref="minecraft"/>) before it
  /// plays: the world's car is a
  /// <see cref="MinecraftCar"/>, its play UI the <see cref="MinecraftPlayUI"/> with its block types, upgrades and shop,
  /// and each level's scene a <see cref="MinecraftLevel"/> in a frame of bedrock (the play zone) over a floor of dirt,
  /// with stone, wood, sand and water, a black hole, a block stream, a night creature spawner, a light and a gem to
  /// collect before the finish portal opens. Grid cells are <see cref="BlockGridData.BLOCK_WIDTH"/> wide; the car
  /// starts at cell (0, 0).
  /// </summary>
  public static partial class Scene {
    /// <summary>The play zone's frame of bedrock: its bottom-left and top-right cells.</summary>
    public static readonly Point2D frameMin = new Point2D(-5, -2), frameMax = new Point2D(8, 4);

    /// <summary>The block types of the minecraft world, by name.</summary>
    public static readonly Dictionary<string, BlockType> blockTypes = new Dictionary<string, BlockType>();
    static Creature creature;
    static BlockEffect inventoryIsFullEffect;

    /// <summary>Makes the world a block-mining world: its car, play UI and levels' scenes.</summary>
    public static void minecraft(WorldBinding world) {
      var placeholders = levelPlaceholders;
      blockTypes.Clear();
      var types = world.transform;
      inventoryIsFullEffect = Placeholders.child("inventoryIsFullEffect", types).AddComponent<BlockEffect>(); // shown a second
      var bedrock = blockType<BlockTypeUndestroyable, Block>("bedrock", types, placeholders, null);
      bedrock.baseBlock.gameObject.layer = (int) unity_setting_handles.Layers.Terrain; // out of the sponge's mask
      var dirt = blockType<BlockTypeReplaceable, Block>("dirt", types, placeholders, MiningTool.Shovel);
      set(dirt, "_maxSizeInInventory", 2u);
      var stone = blockType<BlockTypeCraftable, Block>("stone", types, placeholders, MiningTool.Pickaxe);
      var wood = blockType<BlockTypeCraftable, Block>("wood", types, placeholders, MiningTool.Axe);
      var torch = blockType<BlockTypeReplaceable, Block>("torch", types, placeholders, MiningTool.Axe);
      blockType<BlockTypeReplaceable, SandBlock>("sand", types, placeholders, MiningTool.Shovel);
      blockType<BlockTypeReplaceable, LiquidBlock>("water", types, placeholders, MiningTool.WaterBucket);
      blockType<BlockTypeCraftable, Block>("gem", types, placeholders, MiningTool.Pickaxe);
      var lightSource = torch.baseBlock.gameObject.AddComponent<BlockLightSource>();
      set(lightSource, "_lightDistance", 10f);
      creature = Placeholders.child("creature", types).AddComponent<Creature>();
      var body = Placeholders.child("body", creature.transform);
      body.AddComponent<BoxCollider2D>().size = BlockGridData.blockDimensions;
      set(creature, "_bodyTransform", body.transform);
      creature.gameObject.tag = unity_setting_handles.Tags.Enemy; // which the turret shoots
      set(creature, "_dieEvt", new CodeEvent[] { creature.gameObject.AddComponent<CodeEventDestroy>() }); // it goes

      vehicle(world, typeof(MinecraftCar), typeof(MinecraftPlayUI));
      var ui = (MinecraftPlayUI) world.playUIPrefab;
      var carBody = world.carPhysics.body.gameObject; // the car's body takes up most of its cell
      carBody.layer = (int) unity_setting_handles.Layers.Body;
      carBody.AddComponent<BoxCollider2D>().size = new Vector2(4, 2);
      Block consumable<T, B>(string name) where T : BlockType where B : Block { // the play UI's type of the consumable
        var block = blockType<T, B>(name, types, placeholders, null).baseBlock;
        set(ui, name + "Type", block.blockType);
        return block;
      }
      foreach (var name in new[] { "tnt", "nuke", "waterBomb", "lavaBomb", "creatureSpawner" }) // no effect in the game's code
        consumable<BlockTypeReplaceable, Block>(name);
      // the drill: placed, it digs down through 2 blocks, one each 0.2 s, and goes; bought for 20 coins; the rocket
      // does the same to the right, a second after it is placed, for 30
      BlockAnihilator anihilator(string name, BlockAnihilator.Type type, RocketUpgradeData data, int price) {
        var block = (BlockAnihilator) consumable<BlockTypeReplaceable, BlockAnihilator>(name);
        set(block, "_type", type);
        set(block, "block", block);
        set(data, "_amountOfBlocksToDestroyInItsWay", 2u);
        set(data, "_timeToWaitBeforeEachBlock", new Duration(200));
        set(data.purchasable, "_purchasePrice", price);
        return block;
      }
      set(anihilator("drill", BlockAnihilator.Type.Drill, get<UpgradableDrill>(ui, "drill").initialValue, 20), "stepDirectionY", -1);
      var rocket = anihilator("rocket", BlockAnihilator.Type.Rocket, get<UpgradableRocket>(ui, "rocket").initialValue, 30);
      set(rocket, "stepDirectionX", 1);
      set(rocket, "delayBeforeStart", 1f);
      // the golden duck lays its eggs (3, a second apart), the sponge takes the blocks around it into the inventory a
      // second after it is placed, the turret shoots the creatures within 10 (a shot a second, for 10 seconds), the
      // laser (an undestroyable block) mines the blocks tapped at once for 5 seconds
      Block withEffect<B>(string name) where B : Block {
        var block = consumable<BlockTypeReplaceable, B>(name);
        placeholders.fill(block, block.transform, depth);
        return block;
      }
      withEffect<GoldenDuck>("goldenDuck");
      var sponge = withEffect<BlockCollector>("sponge");
      get<CircleCollider2D>(sponge, "_circleCollider2D").radius = 4; // the 8 cells around it
      set(sponge, "layerMask", (LayerMask) (1 << (int) unity_setting_handles.Layers.Default));
      get<CircleCollider2D>(withEffect<Turret>("turret"), "rangeCollider").isTrigger = true;
      consumable<BlockTypeLaser, Block>("laser");
      set(get<UpgradableGoldenDuck>(ui, "goldenDuck").initialValue.purchasable, "_purchasePrice", 40);
      set(get<UpgradableSponge>(ui, "sponge").initialValue.purchasable, "_purchasePrice", 10);
      set(get<UpgradableTurret>(ui, "turret").initialValue.purchasable, "_purchasePrice", 50);
      set(get<UpgradableLaser>(ui, "laser").initialValue.purchasable, "_purchasePrice", 60);
      set(get<UpgradableCarJumpHeight>(ui, "carJumpHeight").initialValue, "_carJumpForce", 750f); // up at 15 a second
      var all = ScriptableObject.CreateInstance<AllBlockTypes>(); // every type, by which the saved level and inventory name them
      set(all, "_blockTypes", new List<BlockType>(blockTypes.Values).ToArray());
      set(ui, "allBlockTypes", all);
      var crafting = ScriptableObject.CreateInstance<BlocksCraftingTable>();
      var recipe = new BlocksCraftingTable.CraftingType((BlockTypeCraftable) wood, (BlockTypeCraftable) stone, torch, new UnityOptionParticleSystem());
      set(crafting, "_crafting", new[] { recipe });
      set(get<BlockGridManagerParameters>(ui, "_blockGridManagerParameters"), "_craftingTable", crafting);
      // the zone where blocks are touched covers the screen, behind the other controls
      var zone = get<Component>(ui, "blockPlacementZone").gameObject;
      zone.AddComponent<Image>();
      var rect = (RectTransform) zone.transform;
      rect.sizeDelta = new Vector2(Screen.width, Screen.height);
      rect.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
      var pausePanel = ui.minecraftPausePanel.prefab;
      foreach (var tab in new[] { "toolsTab", "shopTab", "settingsTab" }) // serialized structs, which placeholders leave be
        set(pausePanel, tab, placeholders.blank(get<object>(pausePanel, tab), typeof(MinecraftPausePanelBinding.Tab), pausePanel.transform, depth));
      hittable(get<Component>(ui, "miningToggleButton"));
      set(get<NoToolIndicator>(get<BlockActionIndicator>(ui, "miningGridIndicatorPrefab"), "noToolIndicator"), "_activeTime", new Duration(1000));
      var shop = get<Component>(pausePanel, "minecraftUpgradesAndConsumablesBinding");
      get<Transform>(shop, "toolsGridLayout").gameObject.AddComponent<Row>();
      var consumables = get<Transform>(shop, "purchasablesGridLayout");
      consumables.gameObject.AddComponent<Row>();
      consumables.localPosition += new Vector3(0, 300);
      var pickaxe = get<UpgradablePickaxe>(ui, "pickaxe"); // two levels, each mining twice as fast
      set(pickaxe, "_levels", new[] {
        new MiningSpeedDataWithPrice(upgrade<MiningSpeedData>("_miningSpeedMultiplier", 0.5f), 100),
        new MiningSpeedDataWithPrice(upgrade<MiningSpeedData>("_miningSpeedMultiplier", 0.25f), 300)
      });
      // a level each, for 50: twice the blocks of a type, twice the drive, twice the jump
      set(get<UpgradableBackpack>(ui, "backpack"), "_levels", new[] { new BackpackUpgradeDataWithPrice(upgrade<BackpackUpgradeData>("_inventorySizeMultiplier", 2f), 50) });
      set(get<UpgradableCarSpeed>(ui, "carSpeed"), "_levels", new[] { new CarSpeedUpgradeDataWithPrice(upgrade<CarSpeedUpgradeData>("_carSpeed", 200f), 50) });
      set(get<UpgradableCarJumpHeight>(ui, "carJumpHeight"), "_levels", new[] { new CarJumpHeightUpgradeDataWithPrice(upgrade<CarJumpHeightUpgradeData>("_carJumpForce", 1500f), 50) });

      foreach (var label in world.getAllLevelLabels()) {
        var name = (string) label;
        SceneContents.put(name, () => minecraftLevel(name, placeholders));
      }
    }

    /// <summary>An upgrade's data at a level: the field's value, and a picture named after it.</summary>
    static D upgrade<D>(string field, object value) where D : UpgradeDataWithVisual, new() {
      var data = new D();
      set(data, field, value);
      set(data, "_visual", new Sprite { name = $"{field} {value}" });
      return data;
    }

    static int hittables;

    /// <summary>A button the game makes clickable itself (uiClick) gets an image the event system hits, on a spot of
    /// its own (below the screen, where the placeholders' spots are not).</summary>
    static void hittable(Component button) {
      button.gameObject.AddComponent<Image>();
      button.transform.position = new Vector3(-1000 * ++hittables, -1000);
    }

    /// <summary>A block type with its block prefab; mined with the tool (none: not mineable), it gives itself.</summary>
    static BlockType blockType<T, B>(string name, Transform parent, Placeholders placeholders, MiningTool? tool)
      where T : BlockType where B : Block {
      var type = ScriptableObject.CreateInstance<T>();
      type.name = name;
      set(type, "_guid", Placeholders.fixedGuid("Minecraft/Block Types/" + name));
      set(type, "_UIRepresentation", new Sprite { name = name });
      var go = Placeholders.child(name, parent);
      var block = go.AddComponent<B>();
      var sprites = Placeholders.child("sprites", go.transform);
      set(block, "_blockType", type);
      set(block, "_spritesParent", sprites.transform);
      var sprite = sprites.AddComponent<SpriteRenderer>();
      set(block, "_spriteRenderers", new[] { sprite });
      var lit = go.AddComponent<BlockLightReceiver>(); // its sprite's colour, by the light on it
      set(lit, "sprites", new[] { sprite });
      set(lit, "baseColor", Color.white);
      go.AddComponent<BoxCollider2D>().size = BlockGridData.blockDimensions;
      set(type, "_baseBlock", block);
      if (tool is MiningTool t) {
        var obtainable = new BlockType.Mineable.ObtainableBlock();
        set(obtainable, "_blockType", type);
        some(obtainable, "_inventoryIsFullEffect", inventoryIsFullEffect);
        var mineable = new BlockType.Mineable(1, null, t, Color.white);
        some(mineable, "_obtainableBlock", obtainable);
        some(type, "_mineable", mineable);
      }
      blockTypes[name] = type;
      return type;
    }

    /// <summary>Level 1's blocks inside the frame (what the camera shows), a row a string from the top (y = 3) down to
    /// the ground (y = -1), x from -4 to 7: d dirt, p stone, a wood, s sand, w water, g the gem to collect.</summary>
    static readonly string[] layout = {
      "............",
      "............",
      "............",
      "w.ds........",
      "ddpddddgaddd",
    };

    /// <summary>Where things of the level are, in cells: the black hole, the block stream above it, the finish portal,
    /// the mining tutorial's block and place, the shop tutorial's place.</summary>
    public static readonly Point2D blackHole = new Point2D(3, 1), blockStream = new Point2D(3, 3), portal = new Point2D(5, 0),
      tutorialBlock = new Point2D(1, -1), tutorialPlace = new Point2D(1, 1), shopTutorialPlace = new Point2D(2, 1);

    /// <summary>A minecraft level scene's objects.</summary>
    static MinecraftLevel minecraftLevel(string scene, Placeholders placeholders) {
      var root = new GameObject("Level");
      root.SetActive(false);
      var level = root.AddComponent<MinecraftLevel>();
      placeholders.fill(level, root.transform, depth);
      set(level, "_currentLevelIsSaveable", true);
      Placeholders.child("Start Position", root.transform);
      var blocks = new Dictionary<Point2D, Block>();
      for (var x = frameMin.x; x <= frameMax.x; x++)
        for (var y = frameMin.y; y <= frameMax.y; y++) {
          var cell = new Point2D(x, y);
          if (x == frameMin.x || x == frameMax.x || y == frameMin.y || y == frameMax.y) blocks[cell] = placeBlock("bedrock", cell, root.transform);
          else {
            var name = layoutNames[layout[3 - y][x + 4]];
            if (name != null) blocks[cell] = placeBlock(name, cell, root.transform);
          }
        }

      object at(string name, Point2D cell) {
        var go = Placeholders.child(name, root.transform);
        go.transform.position = BlockGridData.gridToWorldPos(cell);
        return go;
      }
      ((GameObject) at("blackHole", blackHole)).AddComponent<BlackHole>();
      var stream = ((GameObject) at("blockStream", blockStream)).AddComponent<BlockStream>();
      set(stream, "spawn", blockTypes["sand"].baseBlock);
      set(stream, "_spawnTime", 1f);

      var items = Placeholders.child("itemsToCollect", root.transform).AddComponent<ItemsToCollect>();
      set(items, "_collectables", new[] { blocks[new Point2D(3, -1)].gameObject.AddComponent<OnDestroyForwarder>() });
      some(level, "_itemsToCollect", items);
      var finish = Placeholders.child("finish", root.transform).AddComponent<MinecraftFinishBinding>();
      var portalGO = (GameObject) at("portal", portal);
      portalGO.tag = unity_setting_handles.Tags.Finish;
      portalGO.AddComponent<BoxCollider2D>().isTrigger = true;
      set(finish, "_portal", portalGO);
      some(level, "_finish", finish);

      var lights = Placeholders.child("lights", root.transform).AddComponent<BlockLightManager>();
      var gradient = get<Gradient>(lights, "colorGradient");
      gradient.colorKeys = new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) };
      set(lights, "renderDistance", 100f);
      set(lights, "lightDistance", 10f);

      var days = level.dayCycleBindings;
      set(days, "_dayDuration", 3f);
      set(days, "_nightDuration", 3f);
      set(days, "_transitionDuration", 1f);
      var spawner = Placeholders.child("creatureSpawner", root.transform).AddComponent<CreatureSpawner>();
      set(spawner, "_guid", Placeholders.fixedGuid(scene + "/Level/creatureSpawner"));
      set(spawner, "_runOn", DayCycle.State.Night);
      some(spawner, "_killUponState", DayCycle.State.Day);
      set(spawner, "creatures", new[] { creature });
      set(spawner, "maxSpawnedCreatures", 2u);
      set(spawner, "spawnTimer", 0.5f);
      // creatures come on blocks 2 to 3.5 cells from the car: off its cell, and short of the frame's top 4 cells above it
      set(spawner, "distanceFromPlayer", 2 * BlockGridData.BLOCK_WIDTH);
      set(spawner, "distanceToSpawn", 3.5f * BlockGridData.BLOCK_WIDTH);
      set(days, "_creatureSpawners", new[] { spawner });
      var transitions = Placeholders.child("dayCycleTransitions", root.transform);
      var light = transitions.AddComponent<BlockLightManager_GlobalLightValue>(); // the day's light fades out at night
      set(light, "_target", lights);
      set(light, "_start", 1f);
      set(light, "_end", 0f);
      set(light, "_duration", 0.9f); // within the transition's second
      var element = new FunTweenManager.Element();
      set(element, "_element", light);
      set(transitions.AddComponent<DayCycleTransitions>(), "_funTweenManager", transitions.AddComponent<FunTweenManager>());
      set(get<FunTweenManager>(transitions.GetComponent<DayCycleTransitions>(), "_funTweenManager"), "_elements", new[] { element });

      var mining = Placeholders.child("miningTutorial", root.transform).AddComponent<BlockMiningTutorial>();
      var toMine = new BlockMiningTutorial.BlockToMine();
      set(toMine, "_blockToMine", blocks[tutorialBlock]);
      set(toMine, "_pointer", Placeholders.child("pointer", mining.transform));
      set(mining, "_blocksToMine", new[] { toMine });
      some(mining, "_maybeBlockPlacingTutorial", placingTutorial("placingTutorial", tutorialPlace, mining.transform));
      set(mining, "_triggerEnter2DForwarder", trigger(mining.transform));
      some(level, "_miningTutorial", mining);
      var shop = Placeholders.child("shopTutorial", root.transform).AddComponent<ShopTutorialTrigger>();
      set(shop, "_itemToIntroduce", Consumables.Type.Rocket);
      shop.transform.position = BlockGridData.gridToWorldPos(shopTutorialPlace); // the camera looks at its spot meanwhile
      set(shop, "_cameraTarget", shop.transform);
      set(shop, "_cameraChaseDuration", 0.5f);
      set(shop, "_cameraZoom", -28.3f);
      set(shop, "_blockPlacingTutorial", placingTutorial("placingTutorial", shopTutorialPlace, shop.transform));
      set(shop, "_triggerEnter2DForwarder", trigger(shop.transform));
      some(level, "_shopTutorial", shop);

      root.SetActive(true);
      return level;
    }

    static readonly Dictionary<char, string> layoutNames = new Dictionary<char, string> {
      { '.', null }, { 'd', "dirt" }, { 'p', "stone" }, { 'a', "wood" }, { 's', "sand" }, { 'w', "water" }, { 'g', "gem" }
    };

    /// <summary>A tutorial's trigger zone (the car entering it starts the tutorial).</summary>
    static TriggerEnter2D trigger(Transform parent) {
      var go = Placeholders.child("trigger", parent);
      go.AddComponent<BoxCollider2D>().isTrigger = true;
      return go.AddComponent<TriggerEnter2D>();
    }

    static BlockPlacingTutorial placingTutorial(string name, Point2D place, Transform parent) {
      var tutorial = Placeholders.child(name, parent).AddComponent<BlockPlacingTutorial>();
      var spot = Placeholders.child("place", tutorial.transform);
      spot.transform.position = BlockGridData.gridToWorldPos(place);
      var entry = Activator.CreateInstance(typeof(BlockPlacingTutorial).GetNestedType("PlaceWithEvents", BindingFlags.NonPublic));
      set(entry, "_blockPlace", spot.transform);
      set(entry, "_pointer", Placeholders.child("pointer", spot.transform));
      var places = Array.CreateInstance(entry.GetType(), 1);
      places.SetValue(entry, 0);
      set(tutorial, "_placesWithEvents", places);
      return tutorial;
    }

    static Block placeBlock(string type, Point2D cell, Transform parent) {
      var block = UnityEngine.Object.Instantiate(blockTypes[type].baseBlock, parent);
      block.transform.position = BlockGridData.gridToWorldPos(cell);
      return block;
    }

    /// <summary>Level 1 of a world of levels made of chunks: chunk A, then B 10 further on, then A again (a clone), each
    /// a scene of its own under the world's data scene (the Level, with an endless background terrain).</summary>
    public static readonly (string scene, Vector2 end, Vector2 offset)[] chunks = {
      ("Assets/Levels/Chunks/chunk A.unity", new Vector2(50, 10), Vector2.zero),
      ("Assets/Levels/Chunks/chunk B.unity", new Vector2(40, -5), new Vector2(10, 0)),
      ("Assets/Levels/Chunks/chunk A.unity", new Vector2(50, 10), Vector2.zero)
    };

    /// <summary>Makes the world's levels of level chunks (both levels: those of <see cref="chunks"/>).</summary>
    public static void chunkLevels(WorldBinding world) {
      const string data = "Assets/Levels/Chunks/world chunks.unity";
      WorldBinding.LevelFromBlocks.BlockData part((string scene, Vector2 end, Vector2 offset) chunk) {
        var reference = new WorldBinding.LevelFromBlocks.LevelBlockBindingSceneRef(world);
        set(reference, "_scenePath", chunk.scene);
        SceneContents.put(chunk.scene, () => levelChunk(chunk.scene, chunk.end));
        return new WorldBinding.LevelFromBlocks.BlockData(reference, chunk.offset);
      }
      var level = new WorldBinding.LevelFromBlocks(Array.ConvertAll(chunks, part));
      var levels = new WorldBinding.LevelsFromBlocks { worldDataScene = new RuntimeSceneRef(world), levels = new[] { level, level } };
      set(levels.worldDataScene, "_scenePath", data);
      some(world, "_levelsFromBlocks", levels);
      SceneContents.put(data, () => {
        var root = new GameObject("Level");
        root.SetActive(false);
        levelPlaceholders.fill(root.AddComponent<Level>(), root.transform, depth);
        var backgrounds = Placeholders.child("backgrounds", root.transform).AddComponent<BlockLevelBackgroundTerrains>();
        var terrain = Placeholders.child("terrain", backgrounds.transform);
        terrain.AddComponent<Ferr2D_Path>();
        set(backgrounds, "backgroundTerrains", new[] { terrain.AddComponent<Ferr2DT_PathTerrain>() });
        root.SetActive(true);
      });
    }

    /// <summary>A level chunk's scene: its one root, the chunk, from its start at (0, 0) to its end, the car's spawn point
    /// 5 in.</summary>
    static void levelChunk(string scene, Vector2 end) {
      var chunk = new GameObject(scene.Substring(scene.LastIndexOf('/') + 1).Replace(".unity", "")).AddComponent<LevelBlockBinding>();
      Transform point(string name, Vector2 at) {
        var t = Placeholders.child(name, chunk.transform).transform;
        t.localPosition = at;
        return t;
      }
      chunk.startPos = point("start", Vector2.zero);
      chunk.endPos = point("end", end);
      chunk.spawnPos = point("spawn", new Vector2(5, 2));
    }
  }
}
