using Code.Blocks;
using UnityEngine;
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
  }
}
