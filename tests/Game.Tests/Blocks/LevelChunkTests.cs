using System.Linq;
using Assets.Code;
using Assets.Code.Endless;
using Code.LevelBlocks;
using Game.Tests.Play;
using UnityEngine;
using Xunit;

namespace Game.Tests.Blocks {
  public class LevelChunkTests : PlayTest {
    /// <summary>Job 50: a level of chunks (host Scene.chunkLevels: A, B 10 further, A again) started from the level select.</summary>
    [Fact]
    public void job50_theChunksLieEndToEndOverOneBackgroundAndTheLevelsBottomFollowsTheCarsChunk() {
      // The three chunks are A at (0, 0), B at (60, 10) and A again at (100, 5), as the host's
      // chunkLevels lays them out.
      startLevel(setUp: () => Host.Scene.chunkLevels(world));
      // Ordered by x, so the check does not depend on the order the objects are found in.
      var starts = Object.FindObjectsOfType<LevelBlockBinding>().Select(c => (Vector2) c.startPos.position).OrderBy(p => p.x);
      Assert.Equal(new[] { new Vector2(0, 0), new Vector2(60, 10), new Vector2(100, 5) }, starts);
      near(new Vector3(5, 2), car.transform.position); // the first chunk's spawn point
      var background = Object.FindObjectOfType<BlockLevelBackgroundTerrains>().GetComponentInChildren<Ferr2D_Path>().pathVerts;
      Assert.Equal(new Vector2(-200, 0), background.First()); // from 2 x 100 before the first chunk
      Assert.Equal(new Vector2(350, 15), background.Last()); // to 2 x 100 past the last

      var level = Object.FindObjectOfType<Level>();
      near(-40, level.bottomLineY); // the chunk's start, less its death offset
      car.body.position = new Vector2(120, 5);
      // Two frames let the level notice the car's new chunk before its bottom line is read.
      game.frames(2);
      // At x 120 the car is in the third chunk, which starts at y 5: 5 - 40 = -35.
      near(5 - 40, level.bottomLineY);
    }
  }
}
