using System;
using System.Collections.Generic;
using Assets.Code;
using Assets.Code.Cars;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI;
using Code.Blocks;
using com.beltelor.TLPLib.Data;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Code.Blocks.MiningTools;

namespace Host {
  /// <summary>
  /// The block-mining ("minecraft") world, when KIDSRACER_WORLD is "minecraft": the world's car is a
  /// <see cref="MinecraftCar"/>, its play UI the <see cref="MinecraftPlayUI"/> with its block types, upgrades and shop,
  /// and each level's scene a <see cref="MinecraftLevel"/> in a frame of bedrock (the play zone) over a floor of dirt,
  /// with stone, wood, sand and water, a black hole, a block stream, a night creature spawner, a light and a gem to
  /// collect before the finish portal opens. Grid cells are <see cref="BlockGridData.BLOCK_WIDTH"/> wide; the car
  /// starts at cell (0, 0).
  /// </summary>
  public static partial class Scene {
    public static bool minecraftWorld =>
      string.Equals(Environment.GetEnvironmentVariable("KIDSRACER_WORLD"), "minecraft", StringComparison.OrdinalIgnoreCase);

    /// <summary>The play zone's frame of bedrock: its bottom-left and top-right cells.</summary>
    public static readonly Point2D frameMin = new Point2D(-2, -2), frameMax = new Point2D(12, 8);

    /// <summary>The block types of the minecraft world, by name.</summary>
    public static readonly Dictionary<string, BlockType> blockTypes = new Dictionary<string, BlockType>();

    static void minecraftLevels(WorldBinding world, Placeholders placeholders) {
      blockTypes.Clear();
      var types = world.transform;
      var bedrock = blockType<BlockTypeUndestroyable, Block>("bedrock", types, placeholders, null);
      var dirt = blockType<BlockTypeReplaceable, Block>("dirt", types, placeholders, MiningTool.Shovel);
      var stone = blockType<BlockTypeCraftable, Block>("stone", types, placeholders, MiningTool.Pickaxe);
      var wood = blockType<BlockTypeCraftable, Block>("wood", types, placeholders, MiningTool.Axe);
      var torch = blockType<BlockTypeReplaceable, Block>("torch", types, placeholders, MiningTool.Axe);
      blockType<BlockTypeReplaceable, SandBlock>("sand", types, placeholders, MiningTool.Shovel);
      blockType<BlockTypeReplaceable, LiquidBlock>("water", types, placeholders, MiningTool.WaterBucket);
      blockType<BlockTypeCraftable, Block>("gem", types, placeholders, MiningTool.Pickaxe);

      set(world, "_carPhysics", prefab(typeof(MinecraftCar), "carPhysics", world.transform, placeholders));
      var ui = (MinecraftPlayUI) prefab(typeof(MinecraftPlayUI), "playUIPrefab", world.transform, placeholders);
      var all = ScriptableObject.CreateInstance<AllBlockTypes>();
      set(all, "_blockTypes", new List<BlockType>(blockTypes.Values).ToArray());
      set(ui, "allBlockTypes", all);
      foreach (var consumable in new[] {
        "tnt", "nuke", "waterBomb", "lavaBomb", "goldenDuck", "creatureSpawner", "rocket", "drill", "sponge", "turret", "laser"
      }) set(ui, consumable + "Type", blockType<BlockTypeReplaceable, Block>(consumable, types, placeholders, null));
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
      set(world, "_playUIPrefab", ui);

      foreach (var label in world.getAllLevelLabels()) {
        var name = (string) label;
        SceneContents.put(name, () => minecraftLevel(bedrock, dirt, placeholders));
      }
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
      set(type, "_guid", Guid.NewGuid().ToByteArray());
      set(type, "_UIRepresentation", new Sprite { name = name });
      var go = Placeholders.child(name, parent);
      var block = go.AddComponent<B>();
      var sprites = Placeholders.child("sprites", go.transform);
      set(block, "_blockType", type);
      set(block, "_spritesParent", sprites.transform);
      set(block, "_spriteRenderers", new[] { sprites.AddComponent<SpriteRenderer>() });
      go.AddComponent<BoxCollider2D>().size = BlockGridData.blockDimensions;
      set(type, "_baseBlock", block);
      if (tool is MiningTool t) {
        var obtainable = new BlockType.Mineable.ObtainableBlock();
        set(obtainable, "_blockType", type);
        set(obtainable, "_inventoryIsFullEffect", new UnityOptionBlockEffect());
        var gives = new BlockType.Mineable.UnityOptionObtainableBlock();
        some(gives, obtainable);
        some(get<object>(type, "_mineable"), new BlockType.Mineable(1, gives, t, Color.white));
      }
      blockTypes[name] = type;
      return type;
    }

    /// <summary>Sets a serialized option (a UnityOption) to hold the value.</summary>
    public static void some(object option, object value) {
      set(option, "_isSome", true);
      set(option, "_value", value);
    }

    /// <summary>A minecraft level scene's objects.</summary>
    static MinecraftLevel minecraftLevel(BlockType bedrock, BlockType dirt, Placeholders placeholders) {
      var root = new GameObject("Level");
      root.SetActive(false);
      var level = root.AddComponent<MinecraftLevel>();
      placeholders.fill(level, root.transform, depth);
      set(level, "_currentLevelIsSaveable", true);
      Placeholders.child("Start Position", root.transform);
      for (var x = frameMin.x; x <= frameMax.x; x++)
        for (var y = frameMin.y; y <= frameMax.y; y++) {
          if (x == frameMin.x || x == frameMax.x || y == frameMin.y || y == frameMax.y) placeBlock(bedrock, x, y, root.transform);
          else if (y == frameMin.y + 1) placeBlock(dirt, x, y, root.transform);
        }
      root.SetActive(true);
      return level;
    }

    static Block placeBlock(BlockType type, int x, int y, Transform parent) {
      var block = UnityEngine.Object.Instantiate(type.baseBlock, parent);
      block.transform.position = BlockGridData.gridToWorldPos(new Point2D(x, y));
      return block;
    }
  }
}
