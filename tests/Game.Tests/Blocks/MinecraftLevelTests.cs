/*
 * Plays the block-mining jobs in the minecraft world's first level through the MinecraftTest
 * helpers. begin starts the level with the coins and tools given, and hold presses the mouse on a
 * grid cell, for the time given or as a tap. typeAt reads a cell's block type, and slots and
 * counts read the inventory and its count labels. The engine is moved on with seconds and frames,
 * or with until for a condition. The cells named rest on the level the host builds, such as dirt
 * at (1, -1) and stone at (-2, -1).
 */
using System.IO;
using System.Linq;
using Assets.Code.Utils;
using Code.Blocks;
using com.beltelor.TLPLib.Data;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Code.Blocks.MiningTools.MiningTool;

namespace Game.Tests.Blocks {
  /// <summary>The block-mining jobs, each played in level 1 of the minecraft world, started from the start screen.</summary>
  public class MinecraftLevelTests : MinecraftTest {
    [Fact]
    public void job40_aBlockHeldLongEnoughIsMinedIntoTheInventoryAndPlacedWhereTheModeSwitchThenTaps() {
      begin(Shovel);
      // Half a second is too short for the shovel; 1.1 seconds is enough.
      hold(1, -1, 0.5f);
      Assert.Equal("dirt", typeAt(1, -1)); // not held long enough

      hold(1, -1, 1.1f);
      Assert.Null(typeAt(1, -1));
      // The mined dirt is one slot with a count of 1.
      Assert.Equal(new[] { "1" }, counts);

      // The toggle switches from mining to placing, and a tap places the slot's block, leaving the
      // inventory empty.
      click(toggle);
      hold(2, 1);
      Assert.Equal("dirt", typeAt(2, 1));
      Assert.Empty(slots);
    }

    [Fact]
    public void job40_placedSandFallsAndSinksUnderWaterWhichRunsAsideAndTheStreamsSandFallsIntoTheBlackHole() {
      begin(Shovel);
      // Mines the sand at (-1, 0) and places it high at (-4, 2).
      hold(-1, 0, 1.1f);
      click(toggle);
      hold(-4, 2);
      Assert.Equal("sand", typeAt(-4, 2));
      seconds(2);
      // Two seconds later the sand has fallen to the bottom with water beside it, where it sank
      // and the water ran aside.
      Assert.Equal(new[] { "sand", "water", null, null }, new[] { typeAt(-4, 0), typeAt(-3, 0), typeAt(-4, 1), typeAt(-4, 2) });

      var streamed = 0;
      // Counts the frames with sand at (3, 3), the stream's path, to see sand carried along it.
      game.onFrame += () => { if (typeAt(3, 3) == "sand") streamed++; };
      seconds(3);
      Assert.True(streamed > 0);
      Assert.Null(typeAt(3, 0)); // the black hole at (3, 1) took them all
    }

    [Fact]
    public void aBlockPlacedOntoStoneOrTheCarIsNotPlacedAndOntoDirtTakesItsPlace() {
      begin(Shovel);
      hold(-1, 0, 1.1f);
      click(toggle);
      hold(-2, -1);
      hold(0, 0); // the car's
      // Onto stone or the car the block is not placed and stays in the inventory.
      Assert.Equal(new[] { "stone", null }, new[] { typeAt(-2, -1), typeAt(0, 0) });
      Assert.Equal(new[] { "1" }, counts);
      hold(2, -1);
      // Onto dirt the sand takes the dirt's place.
      Assert.Equal("sand", typeAt(2, -1));
      Assert.Empty(slots);
    }

    [Fact]
    public void job41_eachMinedTypeHasASlotUpToItsCapAndATappedSlotIsTheTypePlaced() {
      begin(Shovel);
      hold(1, -1, 1.1f);
      hold(-1, 0, 1.1f);
      Assert.Equal(new[] { "1", "1" }, counts);
      hold(2, -1, 1.1f);
      // The third dirt fills dirt's cap of 2, so its label reads "max" and a fourth stays in the
      // ground.
      hold(-1, -1, 1.1f); // dirt holds 2: the block stays, the inventory-full effect on it
      Assert.Equal("dirt", typeAt(-1, -1));
      Assert.NotNull(Object.FindObjectOfType<BlockEffect>());
      Assert.Equal(new[] { "max", "1" }, counts);

      tapSlot(slots[0]); // also switches to placing
      hold(1, 1);
      Assert.Equal("dirt", typeAt(1, 1));
      // Placing one dirt takes its count from max back to 1.
      Assert.Equal(new[] { "1", "1" }, counts);
    }

    [Fact]
    public void job42_aBlockNeedsItsToolWhichTheIndicatorShowsAndTheBreakingBarFillsWhileHeld() {
      begin(Shovel);
      var indicator = Object.FindObjectOfType<BlockActionIndicator>();
      var noTool = get<NoToolIndicator>(indicator, "noToolIndicator");
      hold(-2, -1, 1.1f);
      // The shovel cannot mine stone, so the indicator shows the pickaxe as the tool needed.
      Assert.Equal("stone", typeAt(-2, -1));
      Assert.True(get<GameObject>(noTool, "_pickaxe").activeSelf);
      near(BlockGridData.gridToWorldPos(new Point2D(-2, -1)), indicator.transform.position);

      // Presses on dirt and lets the shovel work for 0.52 seconds.
      Mouse.press(onScreen(2, -1));
      seconds(0.52f);
      Assert.False(get<GameObject>(noTool, "_pickaxe").activeSelf);
      var bar = get<Image>(indicator, "breakingIndicatorImage");
      // The bar near half full fits the roughly one second a dirt block takes.
      near(0.5f, bar.fillAmount, 0.05f);
      Assert.True(get<GameObject>(indicator, "breakingIndicatorGameObject").activeSelf);
      Mouse.release();
      seconds(1);
      // Released early, the block stays and the bar is hidden.
      Assert.Equal("dirt", typeAt(2, -1));
      Assert.False(get<GameObject>(indicator, "breakingIndicatorGameObject").activeSelf);
    }

    [Fact]
    public void job60_theDebugConsolesUnlockAllToolsGivesTheToolADirtBlockNeeds() {
      // The debug console is used only in a development build.
      EngineLoop.developmentBuild = true;
      begin();
      hold(1, -1, 1.1f);
      Assert.Equal("dirt", typeAt(1, -1)); // no shovel
      // The command's output is empty.
      Assert.Equal("", game.console("MiningTools/Unlock all tools").get);
      hold(1, -1, 1.1f);
      Assert.Null(typeAt(1, -1));
    }

    [Fact]
    public void job43_upgradesBoughtWithCoinsInThePauseShopMineFasterCarryMoreJumpHigherAndDriveFaster() {
      begin(200, Pickaxe, Shovel); // and the day's 75
      // The speeds before any upgrade, to compare with afterwards.
      var (up, forward) = jumpAndDrive();
      var before = coins;
      click(pause);
      // 100 + 50 + 50 + 50 = 250 coins.
      foreach (var tile in new[] { 3, 0, 1, 2 }) { // the pickaxe for 100; the backpack, car speed and jump for 50 each
        tapTile(tool: true, tile);
        tapShop("upgradeClickForwarder");
      }
      Assert.Equal(before - 250, coins);
      tapTile(tool: true, 3);
      tapShop("upgradeClickForwarder"); // 300 more: not enough coins
      Assert.Equal(before - 250, coins);
      resume();
      // Half a second passes after the pause before the level is played again.
      seconds(0.5f);

      hold(-2, -1, 0.6f);
      // The upgraded pickaxe mines stone within 0.6 seconds.
      Assert.Null(typeAt(-2, -1));
      foreach (var x in new[] { 1, 2, -1 }) hold(x, -1, 1.1f);
      Assert.Equal(new[] { "1", "3" }, counts); // dirt holds 4 now
      var (upgradedUp, upgradedForward) = jumpAndDrive();
      Assert.True(up > 0 && forward > 0);
      // Both upgrades double the speed.
      near(2 * up, upgradedUp, 0.01f);
      near(2 * forward, upgradedForward, 0.01f);
    }

    /// <summary>How fast the car goes up on a jump from the ground, then forward after 5 frames' drive.</summary>
    (float up, float forward) jumpAndDrive() {
      var up = jump();
      // The car is stopped so the drive's speed is measured from rest.
      car.body.velocity = Vector2.zero;
      hold("goZone", 5);
      return (up, Mathf.Abs(car.body.velocity.x));
    }

    [Fact]
    public void job44_consumablesBoughtInTheShopArePlacedAndEachDoesItsWork() {
      begin(200); // and the day's 75
      click(pause);
      var before = coins;
      foreach (var tile in new[] { 7, 6, 4, 8, 9, 10 }) { // drill 20, rocket 30, golden duck 40, sponge 10, turret 50, laser 60
        tapTile(tool: false, tile);
        tapShop("purchaseClickForwarder");
      }
      // 20 + 30 + 40 + 10 + 50 + 60 = 210 coins.
      Assert.Equal(before - 210, coins);
      resume();
      Assert.Equal(new[] { "1", "1", "1", "1", "1", "1" }, counts);

      void place(string type, int x, int y) {
        // Taps the slot whose type has that name, which also switches to placing, then taps the
        // cell.
        tapSlot(slots.First(s => s.type.exists(t => t.name == type)));
        hold(x, y);
      }
      place("drill", 2, 0);
      Assert.Equal("drill", typeAt(2, 0));
      place("rocket", 5, -1); // it flies right after a second
      place("goldenDuck", 6, 1);
      Assert.Null(typeAt(6, 1)); // the duck is out of its block
      place("sponge", -4, 1); // next to the frame
      place("turret", 6, 2);
      place("laser", 7, 2);
      Mouse.press(onScreen(-1, -1)); // a swipe over dirt, stone, dirt and sand: each is mined at once by the laser
      foreach (var (x, y) in new[] { (-2, -1), (-2, 0), (-1, 0) }) {
        // Two frames on each cell before moving, so each is mined as the swipe passes.
        game.frames(2);
        Mouse.moveTo(onScreen(x, y));
      }
      game.frames(2);
      Mouse.release();
      game.frames(1);
      Assert.Equal(new string[] { null, null, null, null }, new[] { typeAt(-1, -1), typeAt(-2, -1), typeAt(-2, 0), typeAt(-1, 0) });
      seconds(2.5f);
      // The drill dug down through two cells and stopped at bedrock.
      Assert.Equal(new string[] { null, null, "bedrock" }, new[] { typeAt(2, 0), typeAt(2, -1), typeAt(2, -2) });
      // The rocket flew right, clearing the row up to bedrock.
      Assert.Equal(new string[] { null, null, null, "bedrock" }, new[] { typeAt(5, -1), typeAt(6, -1), typeAt(7, -1), typeAt(8, -1) });
      Assert.Equal(new string[] { null, null }, new[] { typeAt(-4, 0), typeAt(-4, 1) }); // soaked up
      Assert.Equal(new[] { "bedrock", "bedrock", "bedrock" }, new[] { typeAt(-5, 0), typeAt(-5, 1), typeAt(-5, 2) });
      // Sorted by text so the order of the slots does not matter.
      Assert.Equal(new[] { "water 1", "stone 1", "sand 1", "dirt max" }, slots.Zip(counts, (s, count) => s.type.get.name + " " + count).OrderByDescending(n => n)); // 2 dirt
      seconds(1);
      // Three egg clones are in the scene a second later.
      Assert.Equal(3, Object.FindObjectsOfType<GameObject>().Count(o => o.name == "_eggPrefab(Clone)"));

      Assert.True(until(() => Object.FindObjectOfType<Creature>() != null)); // the night's
      // Calls the turret's trigger handler with the creature's collider, as a creature coming into
      // its range would.
      Object.FindObjectOfType<Turret>().SendMessage("OnTriggerEnter2D", Object.FindObjectOfType<Creature>().GetComponentInChildren<Collider2D>());
      seconds(1.1f);
      // The turret fires within 1.1 seconds.
      Assert.Contains(Object.FindObjectsOfType<GameObject>(), o => o.name == "projectile(Clone)");
      seconds(2);
      hold(-3, -1); // the laser's 5 seconds are over: dirt is not mined at a tap
      Assert.Equal("dirt", typeAt(-3, -1));
    }

    [Fact]
    public void job44_woodPlacedOnStoneIsCraftedIntoATorch() {
      begin(Pickaxe, Axe);
      hold(-2, -1, 1.1f);
      hold(4, -1, 1.1f);
      // Slots follow the order the blocks were mined.
      var (stone, wood) = (slots[0], slots[1]);
      tapSlot(stone);
      hold(1, 1);
      tapSlot(wood);
      hold(1, 1);
      // Wood placed on the placed stone crafts a torch, using up both slots.
      Assert.Equal("torch", typeAt(1, 1));
      Assert.Empty(slots);
    }
  

    [Fact]
    public void job45_aLevelLeftForHomeIsPlayedAgainAfterARestartAsItWasLeftWithItsInventoryDrillAndCreatures() {
      begin(Shovel);
      hold(1, -1, 1.1f);
      hold(2, -1, 1.1f);
      click(toggle);
      hold(2, 1);
      click(pause);
      tapTile(tool: false, 7);
      // Before leaving, two dirts are mined, one is placed at (2, 1) and a drill is bought, so
      // dirt and drill each count 1.
      tapShop("purchaseClickForwarder"); // a drill
      resume();
      Assert.True(until(() => creatures.Length == 2)); // the night's
      var before = creatures;
      click(pause);
      pausePanel("_home", 50);

      // Starts a new game run on the same world, so only the save carries the level over.
      start(built: () => Host.Scene.minecraft(world)); // the game quit and started again
      gotoWorldSelect();
      playFirstLevel();
      Assert.Equal(new[] { null, null, "dirt" }, new[] { typeAt(1, -1), typeAt(2, -1), typeAt(2, 1) });
      Assert.Equal(new[] { "1", "1" }, counts);
      // The creatures come back where they were.
      Assert.Equal(before, creatures);
    }

    /// <summary>
    /// Sorted by x so the comparison does not depend on the order the objects are found in.
    /// </summary>
    static Vector3[] creatures => Object.FindObjectsOfType<Creature>().Select(c => c.transform.position).OrderBy(p => p.x).ToArray();
  

    [Fact]
    public void aSaveCutShortIsLeftAsideAndTheLevelStartsAsBuilt() {
      begin(Shovel);
      hold(1, -1, 1.1f);
      click(pause);
      pausePanel("_home", 50);
      var save = Path.Combine(Application.persistentDataPath, "Minecraft-level-world1 Level 1.dat");
      // Keeps only the first 20 bytes of the level's save.
      File.WriteAllBytes(save, File.ReadAllBytes(save).Take(20).ToArray());

      gotoWorldSelect();
      playFirstLevel();
      // The cut save is left aside, so the mined dirt is back.
      Assert.Equal("dirt", typeAt(1, -1));
    }

    [Fact]
    public void job46_atNightfallCreaturesComeOverTheGroundAndAtDaybreakTheirSpawnerLetsThemGo() {
      begin();
      var spawner = Object.FindObjectOfType<CreatureSpawner>();
      // A global light of 0 is the night.
      Assert.True(until(() => light.globalLightValue == 0)); // the night's light
      seconds(1.2f);
      var creatures = Object.FindObjectsOfType<Creature>();
      Assert.Equal(2, creatures.Length);
      // The world y of the frame's top row.
      var top = BlockGridData.gridToWorldPos(Host.Scene.frameMax).y;
      Assert.All(creatures, c => { // over the ground on a block with room above, inside the frame, 2 cells from the car or more
        var at = c.transform.position;
        Assert.True(at.y >= 0 && at.y < top && Vector2.Distance(at, car.body.position) >= 10, $"{at}");
      });
      // The spawner keeps both creatures it made.
      Assert.Equal(2, spawner.spawnedCreatures.Count);

      Assert.True(until(() => light.globalLightValue == 1));
      seconds(0.2f);
      // At daybreak the spawner's list is emptied and the creatures are gone within 0.2 seconds.
      Assert.Empty(spawner.spawnedCreatures);
      Assert.Empty(Object.FindObjectsOfType<Creature>());
    }

    [Fact]
    public void job47_atNightOnlyBlocksNearTheCarOrATorchAreLit() {
      begin(Pickaxe, Axe);
      hold(-2, -1, 1.1f);
      hold(4, -1, 1.1f);
      tapSlot(slots[0]);
      // Stone then wood placed on (6, 0) make a torch there.
      hold(6, 0);
      tapSlot(slots[0]);
      hold(6, 0); // a torch
      Assert.True(until(() => light.globalLightValue == 0));
      seconds(0.1f);
      Color grey(float v) => new Color(v, v, v);
      near(grey(0), colour(-3, -1)); // 16 away from the car
      near(grey(0.5f), colour(0, -1), 0.01f); // the car's light: 5 away of its 10
      // The torch's cell (6, 0) is at (30, 0) and the block (7, -1) at (35, -5): 5 across and 5
      // down, sqrt(50) away.
      near(grey(1 - Mathf.Sqrt(50) / 10), colour(7, -1), 0.01f); // the torch's: 7.07 away of its 10
    }
  

    [Fact]
    public void job48_theMiningTutorialLetsOnlyItsBlockBeMinedThenOnlyItsPlaceBeBuiltOn() {
      begin(Shovel);
      var tutorial = Object.FindObjectOfType<BlockMiningTutorial>();
      // Enters the tutorial through its trigger forwarder, as the car driving in would.
      enter(get<TriggerEnter2D>(tutorial, "_triggerEnter2DForwarder"));
      var (mine, place) = (pointer(tutorial), pointer(tutorial.GetComponentInChildren<BlockPlacingTutorial>()));
      Assert.True(mine.activeSelf);
      hold(2, -1, 1.1f);
      // Only the tutorial's block, (1, -1), can be mined.
      Assert.Equal("dirt", typeAt(2, -1));
      hold(1, -1, 1.1f);
      Assert.Null(typeAt(1, -1));
      Assert.False(mine.activeSelf);

      click(toggle);
      Assert.True(place.activeSelf);
      hold(3, 2);
      // Placing works only on the tutorial's cell, (1, 1); the pointer hides once the block is
      // there.
      Assert.Null(typeAt(3, 2));
      hold(1, 1);
      Assert.Equal("dirt", typeAt(1, 1));
      Assert.False(place.activeSelf);
    }

    [Fact]
    public void job48_theShopTutorialLeadsToTheShopGivesARocketFreeAndHasItPlacedOnItsSpot() {
      begin();
      var tutorial = Object.FindObjectOfType<ShopTutorialTrigger>();
      enter(get<TriggerEnter2D>(tutorial, "_triggerEnter2DForwarder"));
      Assert.True(get<GameObject>(ui, "pauseHand").activeSelf);
      click(pause);
      Assert.True(get<GameObject>(shop, "tutorialItemHand").activeSelf);
      tapTile(tool: false, 6);
      // The tutorial's item, the rocket, is shown as free.
      Assert.Equal("<size=50>Free</size>", get<Text>(shop, "purchasePrice").text);
      var before = coins;
      tapShop("purchaseClickForwarder");
      Assert.Equal(before, coins);
      Assert.Equal(new[] { "1" }, counts);
      seconds(1); // back in the level

      tapSlot(slots[0]);
      hold(3, 2);
      // The rocket can be placed only on the tutorial's spot, (2, 1).
      Assert.Null(typeAt(3, 2));
      hold(2, 1);
      Assert.Equal("rocket", typeAt(2, 1));
      Assert.False(get<GameObject>(ui, "inventoryHand").activeSelf);
    }
  

    [Fact]
    public void job49_thePortalOpensOnceTheGemIsMinedAndTheCarGoingInFinishesTheLevel() {
      begin(Pickaxe);
      var portal = Object.FindObjectOfType<MinecraftFinishBinding>().portal;
      Assert.False(portal.activeSelf);

      hold(3, -1, 1.1f);
      // Mining the gem at (3, -1) with the pickaxe opens the portal.
      Assert.True(portal.activeSelf);
      meet(portal.GetComponent<Collider2D>());
      // 100 frames are enough for the finish screen to come up.
      game.frames(100);
      Assert.Equal("LevelFinished", game.screen);
    }
  }
}
