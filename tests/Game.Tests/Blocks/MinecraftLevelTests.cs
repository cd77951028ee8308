using Code.Blocks;
using UnityEngine;
using Xunit;
using static Code.Blocks.MiningTools.MiningTool;
using static Game.Tests.Blocks.MinecraftGame;

namespace Game.Tests.Blocks {
  /// <summary>The block-mining jobs, each played in level 1 of the minecraft world started from the start screen.</summary>
  public class MinecraftLevelTests : EngineTest {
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
  }
}
