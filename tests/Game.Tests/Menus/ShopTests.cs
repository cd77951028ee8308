using System.Linq;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using com.beltelor.LORVARELGame.tlpiab;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Jobs 20 and 7: the surprise box bought with coins on the car select (its button there on a second start of
  /// the day too) opens in the lottery and gives a car still locked; another box costs more coins than the player has;
  /// a box with no car left to win gives back what was paid for it; a box tapped gives its car even when the lottery is
  /// left before it opens;
  /// coin packs bought in the store.</summary>
  public class ShopTests : MenuTest {
    /// <summary>The second world's car select (the player has it), its free car taken: one car is left to win; a box
    /// bought there opens the lottery.</summary>
    void boxBoughtOnSecondWorldsCars() {
      // The player owns world 2 through the saved "permanent|world2" value.
      gotoWorldSelect();
      clickWorld(1);
      game.frames(100);
      // The free car is taken first; 150 frames for it.
      click(carSelect + "carousel/carUnlockPrefab(Clone)/_unlock", 150);
      click<BuyBoxButton>();
      Assert.Equal("BuyBox", game.screen);
      game.frames(60);
      click<BuySupriseBoxBinding>("buyBoxButton");
      Assert.Equal("Lottery", game.screen);
    }

    [Fact]
    public void aBoxBoughtWithCoinsGivesALockedCarAndAnotherBoxNeedsMoreCoins() {
      // Values set before the first start are the saved data that start reads.
      PlayerPrefs.SetInt("currency-total", 600);
      PlayerPrefs.SetInt("permanent|world2", 1);
      start();
      gotoWorldSelect(); // the day's reward
      // A second start on the same day gives no daily reward, yet the box button is there.
      start(); // later the same day
      boxBoughtOnSecondWorldsCars();
      // 600 + 75 (the day's reward) − 500 (the box) = 175.
      Assert.Equal(600 + 75 - 500, PlayerPrefs.GetInt("currency-total")); // with the day's reward
      click<LotteryScreen>("box1/box", 100);
      Assert.NotNull(Object.FindObjectOfType<CarButtonLottery>());
      // The free car and the car won are both unlocked: 1 + 1 = 2.
      Assert.Equal(2, PlayerPrefs.GetInt("car-permanent|car2.2") + PlayerPrefs.GetInt("car-permanent|car2.3"));
      click<LotteryScreen>("box2/box");
      // 175 coins left are fewer than the next box costs.
      Assert.Equal("Not enough coins.", dialogText);
    }

    [Fact]
    public void aBoxWithNoCarLeftToWinGivesBackWhatWasPaidForIt() {
      // 1600 is enough for a second box.
      PlayerPrefs.SetInt("currency-total", 1600);
      PlayerPrefs.SetInt("permanent|world2", 1);
      start();
      boxBoughtOnSecondWorldsCars();
      click<LotteryScreen>("box1/box", 100); // the last car: its price kept
      Assert.Equal(1600 + 75 - 500, PlayerPrefs.GetInt("currency-total"));
      // No car is left to win, so the total stays 1600 + 75 − 500 = 1175.
      click<LotteryScreen>("box2/box", 100); // the additional car's price, given back
      Assert.Equal(1600 + 75 - 500, PlayerPrefs.GetInt("currency-total"));
    }

    [Fact]
    public void aBoxTappedGivesItsCarWhenTheLotteryIsLeftBeforeItOpens() {
      PlayerPrefs.SetInt("currency-total", 600);
      PlayerPrefs.SetInt("permanent|world2", 1);
      start();
      boxBoughtOnSecondWorldsCars();
      // Only 10 frames, so the box is tapped but not yet opened when the lottery is left.
      click<LotteryScreen>("box1/box", 10);
      click<LotteryScreen>("_back", 60);
      Assert.NotEqual("Lottery", game.screen);
      Assert.Equal(2, PlayerPrefs.GetInt("car-permanent|car2.2") + PlayerPrefs.GetInt("car-permanent|car2.3"));
    }

    [Fact]
    public void aCoinPackIsRefusedUnpaidAndAddsItsCoinsOncePaid() {
      start(phone: true);
      gotoWorldSelect();
      clickWorld(0);
      click<GameCoinsView>("_buyCoins");
      Assert.Equal("BuyCoins", game.screen);
      var pack = get<BuyCoinsDialogBinding.CoinPackButton[]>(Object.FindObjectOfType<BuyCoinsDialogBinding>(), "_coinPacks")[0];
      // The first pack gives 1000 coins.
      Assert.Equal("1000", pack.amount.text);
      game.frames(30);
      game.click(pack.button.gameObject);
      gate();
      Assert.StartsWith("Purchase failed", dialogText);
      dialog("Close");
      // 75 is the day's reward only; the failed purchase added nothing.
      Assert.Equal(75, PlayerPrefs.GetInt("currency-total"));

      StoreAccount.approvePayment("coins_1000");
      game.click(pack.button.gameObject);
      gate();
      // 75 + 1000 once the pack is paid.
      Assert.Equal(1075, PlayerPrefs.GetInt("currency-total"));
      // After 250 frames the screen is back to the car select.
      game.frames(250);
      Assert.Equal("CarSelect", game.screen);
    }
  }
}
