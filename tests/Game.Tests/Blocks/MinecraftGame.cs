using System;
using System.Linq;
using Assets.Code;
using Code.Blocks;
using com.beltelor.TLPLib.Data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Blocks {
  /// <summary>A test in a minecraft level: the level ends with the test (its grid stops watching the blocks, which the
  /// game's statics hold), as it ends when the player leaves it.</summary>
  public abstract class MinecraftTest : EngineTest {
    public override void Dispose() {
      foreach (var level in Assets.Code.Screens.PlayScreen.instance) level.Dispose();
      base.Dispose();
    }
  }

  /// <summary>
  /// The game started in the host's block-mining world (KIDSRACER_WORLD=minecraft) by a first-session player, whose
  /// play goes straight into level 1 (host/Scene.Minecraft.cs holds what the level has); the player's taps, holds and
  /// button clicks go through the event system.
  /// </summary>
  public class MinecraftGame : Host.Game {
    public const string hud = "Main/screens/play/playUIParent/playUIPrefab(Clone)";

    MinecraftGame() : base(GameFlavor.FKRS) { }

    /// <summary>Started and in level 1, with these mining tools owned (a returning player would have them saved).</summary>
    public static MinecraftGame play(params MiningTools.MiningTool[] tools) => play(0, tools);

    /// <summary>Started and in level 1 with these coins saved and mining tools owned.</summary>
    public static MinecraftGame play(int coins, params MiningTools.MiningTool[] tools) {
      PlayerPrefs.SetInt("currency-total", coins);
      MiningToolsTests.noTools();
      foreach (var tool in tools) MiningTools.addItem(tool);
      Environment.SetEnvironmentVariable("KIDSRACER_WORLD", "minecraft");
      MinecraftGame game;
      try { game = new MinecraftGame(); }
      finally { Environment.SetEnvironmentVariable("KIDSRACER_WORLD", null); }
      Assert.True(game.runUntilStarted());
      Assert.True(game.click("Main/screens/start/_start"));
      game.seconds(0.5f); // no mining the first 0.3 s, as after a block is placed
      Assert.Equal("Play", game.screen);
      return game;
    }

    public static BlockType type(string name) => Host.Scene.blockTypes[name];

    /// <summary>The block at the cell, if any.</summary>
    public static Block blockAt(int x, int y) =>
      Object.FindObjectsOfType<Block>().FirstOrDefault(b => BlockGridData.worldToGridPos(b.transform.position) == new Point2D(x, y));

    public static string typeAt(int x, int y) => blockAt(x, y)?.blockType.name;

    /// <summary>Where the cell is seen on the screen, in pixels.</summary>
    public static Vector2 onScreen(int x, int y) {
      var camera = GameObject.Find("Main/_mainCamera").GetComponent<Camera>();
      var v = camera.WorldToViewportPoint(BlockGridData.gridToWorldPos(new Point2D(x, y)));
      return new Vector2(v.x * Screen.width, v.y * Screen.height);
    }

    /// <summary>Touches the cell and holds it for the seconds (a tap when 0).</summary>
    public void hold(int x, int y, float seconds = 0) {
      Mouse.press(onScreen(x, y));
      frames(1 + (int) Math.Ceiling(seconds / 0.02f));
      Mouse.release();
      frames(1);
    }

    /// <summary>A click in the middle of the object (a button of the HUD).</summary>
    public void click(GameObject go) {
      var at = go.transform.position;
      if (go.transform is RectTransform rt) at = rt.TransformPoint(new Vector3(rt.rect.x + rt.rect.width / 2, rt.rect.y + rt.rect.height / 2));
      Mouse.press(at);
      frames(1);
      Mouse.release();
      frames(1);
    }

    /// <summary>The HUD's inventory slots, in the carousel's order, and the counts they show.</summary>
    public static BlockInventorySlot[] slots =>
      Object.FindObjectsOfType<BlockInventorySlot>().OrderBy(Object.FindObjectOfType<BlockInventoryCarousel>().indexOf).ToArray();
    public static string count(BlockInventorySlot slot) => Host.Scene.get<UnityEngine.UI.Text>(slot, "blockCountText").text;

    /// <summary>The pause panel's shop: the upgrades and consumables.</summary>
    public static Assets.Code.Blocks.MinecraftUpgradesAndConsumablesBinding shop =>
      Object.FindObjectOfType<Assets.Code.Blocks.MinecraftUpgradesAndConsumablesBinding>();

    /// <summary>The shop's tiles of tools (backpack, car speed, jump height, pickaxe, axe, shovel, water and lava
    /// buckets) or of consumables (tnt, nuke, water and lava bombs, golden duck, creature spawner, rocket, drill, sponge,
    /// turret, laser).</summary>
    public static GameObject tile(bool tool, int index) =>
      Host.Scene.get<Component>(
        Host.Scene.get<Transform>(shop, tool ? "toolsGridLayout" : "purchasablesGridLayout").GetChild(index).GetComponent<Assets.Code.Blocks.MinecraftUpgradeBinding>(),
        "_clickForwarder"
      ).gameObject;

    public static GameObject shopButton(string field) => Host.Scene.get<Component>(shop, field).gameObject;

    public void seconds(float s) => frames((int) Math.Ceiling(s / 0.02f));
  }
}
