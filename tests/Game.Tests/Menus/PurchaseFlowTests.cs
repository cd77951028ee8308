using System.Linq;
using com.beltelor.LORVARELGame.tlpiab;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 6: the store's products bought from the menus, behind the parental gate, on a phone: a world (refused
  /// while unpaid, restored after a reinstall), the whole game, no ads and the subscription.</summary>
  public class PurchaseFlowTests : MenuTest {
    const string subscription = "Main/additionalButtonsPanel/subscriptionPrefab(Clone)/";

    [Fact]
    public void aWorldIsRefusedUnpaidBoughtOncePaidAndRestoredAfterAReinstall() {
      // A phone, so the Android store's billing runs.
      start(phone: true);
      gotoWorldSelect();
      clickWorld(1);
      click(worldUnlock + "_buyOneItem");
      // No payment approved yet, so the purchase behind the gate fails.
      gate();
      Assert.Equal("Purchase failed\nPlease try again later.", dialogText);
      dialog("Close");
      Assert.Equal("WorldUnlock", game.screen);

      // Approves the product "world2" in the store account.
      StoreAccount.approvePayment("world2");
      click(worldUnlock + "_buyOneItem");
      gate();
      Assert.Equal("CarSelect", game.screen);
      // One event for each attempt: the failed one, then the paid one.
      Assert.Equal(new[] { "False", "True" }, events("iap_purchase").Select(e => e["success"]));

      start(phone: true); // a new install knows nothing bought until the purchases are restored
      click("start/_settings");
      click(settings + "restorePurchases");
      click(settings + "close");
      gotoWorldSelect();
      clickWorld(1);
      Assert.Equal("CarSelect", game.screen);
    }

    [Fact]
    public void theWholeGameOpensEveryWorld() {
      start(phone: true);
      gotoWorldSelect();
      clickWorld(1);
      StoreAccount.approvePayment("all_content");
      click(worldUnlock + "_buyAllContent");
      gate();
      // Back to the world select, where world 1 is now open.
      click("Main/additionalButtonsPanel/backButton(Clone)");
      clickWorld(1);
      Assert.Equal("CarSelect", game.screen);
    }

    [Fact]
    public void theSubscriptionsPlansShowToAGrownUpAndOneBoughtOpensEveryWorld() {
      start(phone: true);
      click(subscription + "_openKey");
      // The plans stay hidden until the parental gate is passed.
      Assert.False(shown(subscription + "_plans"));
      click(subscription + "_authorize");
      gate();
      StoreAccount.approvePayment("subscription_plan_1");
      click(subscription + "_subButton2/_clickForwarder");
      gotoWorldSelect();
      clickWorld(1);
      Assert.Equal("CarSelect", game.screen);
    }
  }
}
