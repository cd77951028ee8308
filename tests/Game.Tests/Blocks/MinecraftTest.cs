using System;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.Blocks;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.PlayUI;
using Code.Blocks;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Data;
using Game.Tests.Play;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Game.Tests.Blocks {
  /// <summary>
  /// A level of the block-mining world (the host's first world made one, host/Scene.Minecraft.cs), started as the game
  /// starts a level: the world select, the car, the first level. The player's taps and holds on the blocks and the
  /// HUD's buttons go through the event system. The level ends with the test (its grid stops watching the blocks, which
  /// the game's statics hold), as it ends when the player leaves it.
  /// </summary>
  public abstract class MinecraftTest : PlayTest {
    /// <summary>
    /// Both buttons are paths under the play UI.
    /// </summary>
    protected const string toggle = playUI + "miningToggleButton", pause = playUI + "_pauseButton";

    /// <summary>Level 1 started by a player with these coins saved and mining tools owned.</summary>
    protected void begin(int coins, params MiningTools.MiningTool[] tools) {
      // Written before the level starts, so the level reads these coins.
      PlayerPrefs.SetInt("currency-total", coins);
      // Tools are cleared first so the given ones are the only ones owned.
      MiningToolsTests.noTools();
      // the game keeps whether the shop tutorial was done in a static too: a new player has not
      ((LazyVal<PrefVal<bool>>) typeof(MinecraftPlayUI.Init.LoadingFinishedInit)
        .GetField("shopTutorialFinished", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)).strict.value = false;
      foreach (var tool in tools) MiningTools.addItem(tool);
      startLevel(setUp: () => Host.Scene.minecraft(world));
      seconds(0.5f); // no mining in the first 0.3 s, as after a block is placed
    }

    protected void begin(params MiningTools.MiningTool[] tools) => begin(0, tools);

    // A level another test left running is ended first (the block lights would follow its car).
    protected MinecraftTest() => endLevel();

    public override void Dispose() {
      endLevel();
      base.Dispose();
    }

    static void endLevel() {
      // Every level still running is ended.
      foreach (var level in PlayScreen.instance) level.Dispose();
    }

    /// <summary>
    /// One frame is 0.02 s, rounded up so at least the given time passes: 0.52 s gives 26 frames,
    /// 1.1 s gives 55.
    /// </summary>
    protected void seconds(float s) => game.frames((int) Math.Ceiling(s / 0.02f));

    /// <summary>Runs frames until the condition holds (at most 15 seconds); whether it does.</summary>
    protected bool until(Func<bool> condition) {
      // 750 frames x 0.02 s = 15 s. The condition is checked again afterwards so the result
      // reflects the last frame.
      for (var i = 0; i < 750 && !condition(); i++) game.frames(1);
      return condition();
    }

    /// <summary>The level's lights: the day's light and each block's colour by the light on it.</summary>
    protected static BlockLightManager light => Object.FindObjectOfType<BlockLightManager>();
    protected static Color colour(int x, int y) => block(x, y).GetComponentInChildren<SpriteRenderer>().color;

    protected static Block block(int x, int y) =>
      Object.FindObjectsOfType<Block>().FirstOrDefault(b => BlockGridData.worldToGridPos(b.transform.position) == new Point2D(x, y));

    /// <summary>The name of the type of the block at the cell; null when there is none.</summary>
    protected static string typeAt(int x, int y) => block(x, y)?.blockType.name;

    /// <summary>Where the cell is seen on the screen, in pixels.</summary>
    protected static Vector2 onScreen(int x, int y) {
      var camera = GameObject.Find("Main/_mainCamera").GetComponent<Camera>();
      var v = camera.WorldToViewportPoint(BlockGridData.gridToWorldPos(new Point2D(x, y)));
      // Viewport coordinates run from 0 to 1, scaled here to pixels.
      return new Vector2(v.x * Screen.width, v.y * Screen.height);
    }

    /// <summary>Touches the cell and holds it for the seconds (a tap when 0).</summary>
    protected void hold(int x, int y, float seconds = 0) {
      Mouse.press(onScreen(x, y));
      // The extra 0.02 s makes even a tap last one frame; a 1.1 s hold is 56 frames.
      this.seconds(0.02f + seconds);
      Mouse.release();
      // One frame after release so the release is handled before the next check.
      game.frames(1);
    }

    /// <summary>The HUD's inventory slots, in the carousel's order, and the counts they show.</summary>
    protected static BlockInventorySlot[] slots =>
      Object.FindObjectsOfType<BlockInventorySlot>().OrderBy(Object.FindObjectOfType<BlockInventoryCarousel>().indexOf).ToArray();
    protected static string[] counts => slots.Select(s => get<Text>(s, "blockCountText").text).ToArray();
    protected void tapSlot(BlockInventorySlot slot) => game.click(get<Component>(slot, "clickForwarder").gameObject);

    /// <summary>The pause panel's shop of upgrades and consumables.</summary>
    protected static MinecraftUpgradesAndConsumablesBinding shop => Object.FindObjectOfType<MinecraftUpgradesAndConsumablesBinding>();

    /// <summary>Clicks the shop's tile of a tool (backpack, car speed, jump height, pickaxe, axe, shovel, water and lava
    /// buckets) or of a consumable (tnt, nuke, water and lava bombs, golden duck, creature spawner, rocket, drill, sponge,
    /// turret, laser).</summary>
    protected void tapTile(bool tool, int index) => game.click(get<Component>(
      get<Transform>(shop, tool ? "toolsGridLayout" : "purchasablesGridLayout").GetChild(index).GetComponent<MinecraftUpgradeBinding>(),
      "_clickForwarder"
    ).gameObject);

    /// <summary>The car drives into the tutorial's zone, as the physics engine tells it.</summary>
    protected void enter(Component trigger) {
      trigger.SendMessage("OnTriggerEnter2D", car.body.GetComponent<Collider2D>());
      game.frames(1);
    }

    /// <summary>The pointer a tutorial shows over its first block or place.</summary>
    protected static GameObject pointer(Component tutorial) => tutorial.transform.Find("pointer") != null
      ? tutorial.transform.Find("pointer").gameObject
      : tutorial.transform.Find("place/pointer").gameObject;

    protected static MinecraftPlayUI ui => Object.FindObjectOfType<MinecraftPlayUI>();

    /// <summary>The car jumps from the ground (its wheel on the block under it): how fast it goes up.</summary>
    protected float jump() {
      var wheel = ((BaseCarWithWheels) car).leftWheel;
      // The wheel is told it touches the block under the car, so the car counts as on the ground.
      wheel.SendMessage("OnCollisionStay2D", new Collision2D(block(0, -1).GetComponent<Collider2D>(), wheel.GetComponent<Collider2D>()));
      // Zeroed so the speed returned comes from the jump alone.
      car.body.velocity = Vector2.zero;
      hold("jumpButton", 2);
      return car.body.velocity.y;
    }

    protected void tapShop(string button) => game.click(get<Component>(shop, button).gameObject);
    protected void resume() => pausePanel("_resume");

    /// <summary>Clicks a button of the open pause panel.</summary>
    protected void pausePanel(string button, int frames = 2) {
      game.click(get<Component>(Object.FindObjectOfType<PausePanelBinding>(), button).gameObject);
      // Two frames by default; leaving for home is given 50.
      game.frames(frames);
    }
    /// <summary>
    /// The same pref that begin writes.
    /// </summary>
    protected static int coins => PlayerPrefs.GetInt("currency-total");
  }
}
