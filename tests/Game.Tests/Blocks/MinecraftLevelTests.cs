using Code.Blocks;
using Assets.Code.Screens.Bindings;
using com.beltelor.TLPLib.Data;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Code.Blocks.MiningTools.MiningTool;
using static Game.Tests.Blocks.MinecraftGame;

namespace Game.Tests.Blocks {
  /// <summary>The block-mining jobs, each played in level 1 of the minecraft world started from the start screen.</summary>
  public class MinecraftLevelTests : MinecraftTest {
    [Fact]
    public void job40_aBlockHeldLongEnoughIsMinedIntoTheInventoryAndPlacedWhereTheModeSwitchThenTaps() {
      var game = play(Shovel);
      game.hold(1, -1, 0.5f);
      Assert.Equal("dirt", typeAt(1, -1)); // not held long enough

      game.hold(1, -1, 1.1f);
      Assert.Null(typeAt(1, -1));
      Assert.Equal(new[] { "1" }, System.Array.ConvertAll(slots, count));

      game.click(GameObject.Find(hud + "/miningToggleButton"));
      game.hold(2, 1);
      Assert.Equal("dirt", typeAt(2, 1));
      Assert.Empty(slots);
    }
  

    [Fact]
    public void job40_placedSandFallsAndSinksUnderWaterWhichRunsAsideAndTheStreamsSandFallsIntoTheBlackHole() {
      var game = play(Shovel);
      game.hold(-2, 0, 1.1f);
      game.click(GameObject.Find(hud + "/miningToggleButton"));
      game.hold(-5, 2);
      Assert.Equal("sand", typeAt(-5, 2));
      game.seconds(2);
      Assert.Equal(new[] { "sand", "water", null, null }, new[] { typeAt(-5, 0), typeAt(-4, 0), typeAt(-5, 1), typeAt(-5, 2) });

      var streamed = 0;
      game.onFrame += () => { if (typeAt(3, 3) == "sand") streamed++; };
      game.seconds(3);
      Assert.True(streamed > 0);
      Assert.Null(typeAt(3, 0)); // the black hole at (3, 1) took them all
    }
  

    [Fact]
    public void job41_eachMinedTypeHasASlotUpToItsCapAndATappedSlotIsTheTypePlaced() {
      var game = play(Shovel);
      game.hold(1, -1, 1.1f);
      game.hold(-2, 0, 1.1f);
      Assert.Equal(new[] { "1", "1" }, System.Array.ConvertAll(slots, count));
      game.hold(2, -1, 1.1f);
      game.hold(4, -1, 1.1f); // dirt holds 2
      Assert.Null(typeAt(4, -1));
      Assert.Equal(new[] { "max", "1" }, System.Array.ConvertAll(slots, count));

      game.click(Host.Scene.get<Component>(slots[0], "clickForwarder").gameObject); // also switches to placing
      game.hold(1, 1);
      Assert.Equal("dirt", typeAt(1, 1));
      Assert.Equal(new[] { "1", "1" }, System.Array.ConvertAll(slots, count));
    }
  

    [Fact]
    public void job42_aBlockNeedsItsToolWhichTheIndicatorShowsAndTheBreakingBarFillsWhileHeld() {
      var game = play(Shovel);
      var indicator = Object.FindObjectOfType<BlockActionIndicator>();
      var noTool = Host.Scene.get<NoToolIndicator>(indicator, "noToolIndicator");
      game.hold(-3, -1, 1.1f);
      Assert.Equal("stone", typeAt(-3, -1));
      Assert.True(Host.Scene.get<GameObject>(noTool, "_pickaxe").activeSelf);
      near(BlockGridData.gridToWorldPos(new Point2D(-3, -1)), indicator.transform.position);

      Mouse.press(onScreen(2, -1));
      game.seconds(0.52f);
      Assert.False(Host.Scene.get<GameObject>(noTool, "_pickaxe").activeSelf);
      var bar = Host.Scene.get<Image>(indicator, "breakingIndicatorImage");
      near(0.5f, bar.fillAmount, 0.05f);
      Assert.True(Host.Scene.get<GameObject>(indicator, "breakingIndicatorGameObject").activeSelf);
      Mouse.release();
      game.seconds(1);
      Assert.Equal("dirt", typeAt(2, -1));
      Assert.False(Host.Scene.get<GameObject>(indicator, "breakingIndicatorGameObject").activeSelf);
    }
  

    [Fact]
    public void job43_aPickaxeUpgradeBoughtWithCoinsInThePauseShopMinesStoneFaster() {
      var game = play(150, Pickaxe);
      game.click(GameObject.Find(hud + "/_pauseButton"));
      game.click(tile(tool: true, 3));
      game.click(shopButton("upgradeClickForwarder"));
      Assert.Equal(50, PlayerPrefs.GetInt("currency-total"));
      game.click(shopButton("upgradeClickForwarder")); // 300 more: not enough coins
      Assert.Equal(50, PlayerPrefs.GetInt("currency-total"));
      game.click(Host.Scene.get<Component>(Object.FindObjectOfType<PausePanelBinding>(), "_resume").gameObject);
      game.seconds(0.5f);

      game.hold(-3, -1, 0.6f);
      Assert.Null(typeAt(-3, -1));
    }
  }
}
