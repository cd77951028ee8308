/*
 * Tests the rules the block-mining code rests on: turning world points into grid cells and back,
 * the play zone inside the frame of undestroyable blocks, the crafting table's lookup, and the
 * light a block gets from nearby sources. The components are built inactive, their serialized
 * fields are filled with set or add, and only then are they switched on.
 */
using System.Collections.Immutable;
using System.Linq;
using Code.Blocks;
using com.beltelor.TLPLib.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests.Blocks {
  /// <summary>The rules the block-mining jobs rest on.</summary>
  public class BlockRulesTests : EngineTest {
    [Theory]
    [InlineData(7.4f, -2.6f, 1, -1)]
    [InlineData(12.6f, 0f, 3, 0)]
    [InlineData(-7.6f, 13f, -2, 3)]
    public void aWorldPointIsInTheCellWhoseCentreIsNearestAndACellsCentreIsItsIndexTimesTheBlockSize(float x, float y, int cx, int cy) {
      // Cells are 5 units wide and a point goes to the cell with the nearest centre: 7.4 / 5 =
      // 1.48 gives 1, -2.6 / 5 = -0.52 gives -1, and 12.6 / 5 = 2.52 gives 3.
      Assert.Equal(new Point2D(cx, cy), BlockGridData.worldToGridPos(new Vector2(x, y)));
      Assert.Equal(new Vector2(cx * 5, cy * 5), BlockGridData.gridToWorldPos(new Point2D(cx, cy)));
    }

    [Theory]
    [InlineData(0, 0, true)]
    [InlineData(4, 2, true)]
    [InlineData(-2, 0, false)] // on the frame
    [InlineData(5, 3, false)]
    [InlineData(2, -3, false)] // past it
    public void thePlayZoneIsInsideTheFrameOfUndestroyableBlocks(int x, int y, bool inside) {
      // The cases fit a zone strictly between the frame blocks' smallest and largest coordinates,
      // -2 < x < 5 and -1 < y < 3, with cells on those bounds outside.
      var frame = new[] { new Point2D(-2, -1), new Point2D(5, -1), new Point2D(1, 3) }
        .Select(p => new MinecraftBlockWithPosition(p, null)).ToImmutableList();
      Assert.Equal(inside, MinecraftPlayZone.createZone(frame).insideZone(new Point2D(x, y)));
    }

    [Fact]
    public void twoCraftableBlocksMakeTheirRecipesResultInEitherOrderTheFirstRecipeWinningAndOthersMakeNothing() {
      BlockTypeCraftable craftable() => ScriptableObject.CreateInstance<BlockTypeCraftable>();
      var (wood, stone, iron, torch, axe) = (craftable(), craftable(), craftable(), craftable(), craftable());
      var table = ScriptableObject.CreateInstance<BlocksCraftingTable>();
      set(table, "_crafting", new[] {
        new BlocksCraftingTable.CraftingType(wood, stone, torch, new UnityOptionParticleSystem()),
        new BlocksCraftingTable.CraftingType(stone, wood, axe, new UnityOptionParticleSystem()),
        new BlocksCraftingTable.CraftingType(iron, iron, axe, new UnityOptionParticleSystem())
      });
      // stone then wood matches the first recipe read either way, so it makes a torch, not the axe
      // the second recipe lists for that exact order.
      Assert.Same(torch, table.lookupFirstValidCraftingCombination(stone, wood).get.resultingBlockType);
      Assert.Same(axe, table.lookupFirstValidCraftingCombination(iron, iron).get.resultingBlockType);
      // Pairs no recipe lists make nothing.
      Assert.True(table.lookupFirstValidCraftingCombination(wood, iron).isNone);
      Assert.True(table.lookupFirstValidCraftingCombination(wood, wood).isNone);
    }

    [Fact]
    public void aBlocksLightAddsItsSourcesByDistanceADarkOneTakingAwayAndOnesTurnedOffOrGoneNoMore() {
      var level = new GameObject("level");
      GameObject at(float x, string name) {
        // Each object starts inactive and is parented to level, so its fields are set before it is
        // switched on.
        var go = inactive(name);
        go.transform.SetParent(level.transform);
        go.transform.position = new Vector3(x, 0);
        return go;
      }
      var receiverGO = at(0, "block");
      var receiver = add<BlockLightReceiver>(receiverGO, ("sprites", new SpriteRenderer[0]));
      receiverGO.SetActive(true);
      BlockLightSource source(float x, float distance, bool dark) {
        var go = at(x, "light");
        var s = add<BlockLightSource>(go, ("_lightDistance", distance), ("negativeLight", dark));
        go.SetActive(true);
        return s;
      }

      var torch = source(5, 10, false);
      // The light falls off in a straight line: the torch 5 away with a reach of 10 gives 1 - 5/10
      // = 0.5.
      near(0.5f, receiver.staticLightComputed);
      source(-2, 10, false);
      // A source 2 away adds 1 - 2/10 = 0.8, giving 1.3.
      near(1.3f, receiver.staticLightComputed);
      var dark = source(3, 4, true);
      // The dark source 3 away with a reach of 4 takes away 1 - 3/4 = 0.25, giving 1.05.
      near(1.05f, receiver.staticLightComputed);
      source(30, 10, false); // too far
      near(1.05f, receiver.staticLightComputed);
      dark.gameObject.SetActive(false);
      Object.Destroy(torch.gameObject);
      frames(1);
      // Switching off the dark one gives back 0.25, and the destroyed torch loses its 0.5 once the
      // frame passes: 1.05 + 0.25 - 0.5 = 0.8.
      near(0.8f, receiver.staticLightComputed);
      level.SetActive(false); // the lights leave the game's lists, as when a level ends
    }
  }
}
