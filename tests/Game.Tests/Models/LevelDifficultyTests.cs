/*
 * Tests that losses raise the player's advantage only up to the cap given to LevelDifficulty, and
 * wins lower it only to zero.
 */
using Assets.Code.Models;
using com.beltelor.TLPLib.Data;
using Xunit;
using static Assets.Code.Models.LevelDifficulty;

namespace Game.Tests.Models {
  public class LevelDifficultyTests {
    [Fact]
    public void lossesRaiseThePlayersAdvantageUpToTheCapAndWinsLowerItToZero() {
      var advantage = Ref.a(new PlayerAdvantage(0));
      var difficulty = new LevelDifficulty(2, advantage);
      // Three raises with a cap of 2 stop at 2.
      for (var i = 0; i < 3; i++) difficulty.increasePlayerAdvantage();
      Assert.Equal(2u, advantage.value.value);
      // Three lowerings from 2 stop at 0; the unsigned value does not wrap.
      for (var i = 0; i < 3; i++) difficulty.decreasePlayerAdvantage();
      Assert.Equal(0u, advantage.value.value);
    }
  }
}
