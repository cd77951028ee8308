/*
 * Builds and holds the coin, free-box and daily-reward models. It passes the ad-availability value
 * to the coin model and analytics to the daily-rewards model, and registers debug-console buttons
 * that add or remove 2500 coins.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Models {
  public class FKRsStateModel {
    public readonly GameCoinsModel gameCoins;
    public readonly GameFreeBoxesModel gameFreeBoxes;
    public readonly DailyRewardsModel dailyRewardsModel;

    public FKRsStateModel(IRxVal<bool> incentivizedAdAvailable, LORVARELAnalytics analytics) {
      gameCoins = new GameCoinsModel(incentivizedAdAvailable);
      dailyRewardsModel = new DailyRewardsModel(analytics);
      gameFreeBoxes = new GameFreeBoxesModel();
      DConsole.instance.onShow += dc => {
          var registrar = dc.registrarFor(nameof(FKRsStateModel));
          // Both buttons use the coins setter, so removing coins stops at 0 and updates both the
          // saved and the view value.
          registrar.register("Add coins", () => gameCoins.coins += 2500);
          registrar.register("Remove Coins", () => gameCoins.coins -= 2500);
        };
    }
  }
}
