/*
 * Tests the coin and free-box models. Counts never drop below zero, and each change is pushed to
 * the reactive values. A saved count that is not yet shown survives EngineLoop.reset and is read
 * back by a newly built model.
 */
using System.Collections.Generic;
using Assets.Code.Models;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Models {
  public class CoinsAndBoxesTests : EngineTest {
    [Fact]
    public void coinsAreAddedSpentNeverBelowZeroAndKeptOverARestart() {
      // A fresh model starts from the saved coins, 0 here.
      var model = new GameCoinsModel(RxVal.cached(false));
      var shown = new List<int>();
      // Subscribing reports the current value first, which gives the leading 0 in shown.
      model.rx.subscribe(NoOpDisposableTracker.instance, shown.Add);

      model.coins += 100;
      model.coins -= 30;
      Assert.Equal(70, model.coins);
      model.coins -= 500;
      Assert.Equal(0, model.coins);
      // 0, then +100, then -30 = 70, then -500 clamped to 0. Each step is reported.
      Assert.Equal(new[] { 0, 100, 70, 0 }, shown);

      // a reward is saved at once and shown later, when its animation ends
      model.savedCoins += 40;
      // Only the saved count moves; the shown value stays at 0.
      Assert.Equal((40, 0), (model.savedRx.value, model.rx.value));

      // Simulates a restart; only saved values carry over.
      EngineLoop.reset();
      var restarted = new GameCoinsModel(RxVal.cached(false));
      // The restarted model shows the 40 that was saved but never shown.
      Assert.Equal((40, 40), (restarted.coins, restarted.rx.value));
    }

    [Fact]
    public void freeBoxesAreAddedOpenedNeverBelowZeroAndKeptOverARestart() {
      var model = new GameFreeBoxesModel();
      Assert.False(model.isFreeBoxAvailable);

      // 2 - 1 = 1 box, and any box above zero makes a free box available.
      model.boxes += 2;
      model.boxes--;
      Assert.Equal((1, 1), (model.boxes, model.rxBoxes.value));
      Assert.True(model.isFreeBoxAvailable);
      // 1 - 3 is clamped to 0.
      model.boxes -= 3;
      Assert.Equal((0, 0), (model.boxes, model.rxBoxes.value));

      // Saving boxes leaves the shown count untouched.
      model.savedBoxes += 2;
      // viewBoxes stays 0 because only the saved count was changed.
      Assert.Equal(0, model.viewBoxes);

      EngineLoop.reset();
      // On restart the 2 saved boxes become both the count and the shown value.
      var restarted = new GameFreeBoxesModel();
      Assert.Equal((2, 2), (restarted.boxes, restarted.rxBoxes.value));
      Assert.True(restarted.isFreeBoxAvailable);
    }
  }
}
