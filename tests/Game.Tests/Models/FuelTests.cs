/*
 * Tests the fuel model. Levels spend fuel, one unit comes back per wait, and waits keep counting
 * while the game is closed. gotFuel and fullRefill add fuel. A purchase makes fuel free. The tank
 * size caps the fuel.
 */
using System;
using Assets.Code.Configuration;
using Assets.Code.Models;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Models {
  public class FuelTests : EngineTest {
    /// <summary>
    /// A tank of 3 that gets back one unit every 60 seconds.
    /// </summary>
    static readonly AdvancedSettings settings = new AdvancedSettings(3, 60.seconds(), false);

    [Fact]
    public void fuelSpentPerLevelComesBackOneUnitPerWaitAlsoWhileTheGameIsClosed() {
      var model = new AdvancedGameModel(settings, RxVal.cached(false));
      Assert.Equal(3, model.currentFuel.value);
      model.useFuel();
      model.useFuel();
      // Two units spent, then 3 s pass: fuel is 1 and the next unit is about 57 s away.
      seconds(3);
      // the wait starts when the tank stops being full, not at the last saved refill
      Assert.Equal(1, model.currentFuel.value);
      // The wait is counted from the first use, so about 57 s are left, inside 55 to 60.
      Assert.InRange(model.timeTillRefill().TotalSeconds, 55, 60);

      EngineLoop.reset();
      // the player comes back two and a half waits later
      var lastRefill = PrefVal.player.dateTime("advanced|lastRefill", default);
      // Moving the last refill 150 s back covers 2.5 waits, enough to get back the 2 spent units.
      lastRefill.value -= TimeSpan.FromSeconds(150);
      // Right after the restart the fuel still reads the saved 1.
      var restarted = new AdvancedGameModel(settings, RxVal.cached(false));
      Assert.Equal(1, restarted.currentFuel.value);
      // About a second later the elapsed waits are counted in: 1 + 2 = 3, the full tank.
      seconds(1.1f);
      Assert.Equal(3, restarted.currentFuel.value);
    }

    [Fact]
    public void aPurchaseMakesFuelFreeAndNothingFillsPastTheTank() {
      var purchased = RxRef.a(false);
      var model = new AdvancedGameModel(settings, purchased);
      for (var i = 0; i < 3; i++) model.useFuel();
      // The empty tank gets one unit: 0 + 1 = 1.
      model.gotFuel();
      Assert.Equal(1, model.currentFuel.value);
      // After a full refill, gotFuel cannot go past the tank's 3.
      model.fullRefill();
      model.gotFuel();
      Assert.Equal(3, model.currentFuel.value);
      model.useFuel();

      // While purchased, fuel reads as a full 3 and using it costs nothing.
      purchased.value = true;
      Assert.Equal(3, model.currentFuel.value);
      // The use while purchased is not taken off, so fuel goes back to the 2 left before.
      model.useFuel();
      purchased.value = false;
      Assert.Equal(2, model.currentFuel.value);

      EngineLoop.reset();
      // With a tank of 1, whatever was saved, fuel shows at most 1.
      var smallerTank = new AdvancedGameModel(new AdvancedSettings(1, 60.seconds(), false), RxVal.cached(false));
      Assert.Equal(1, smallerTank.currentFuel.value);
    }
  }
}
