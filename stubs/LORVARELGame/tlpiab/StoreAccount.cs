// The stand-in's platform store (not a framework API): the player's store account. Nobody pays: a purchase is
// refused unless a test approved a payment for that product first (approvePayment), which the purchase uses up.
// What was paid for stays owned in the account, across restarts and reinstalls of the game, for restoring, until it
// is consumed (a consumable product used up in the game).
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.tlpiab {
  public static class StoreAccount {
    static readonly List<string> approved = new List<string>();
    static readonly HashSet<string> owned = new HashSet<string>();

    /// <summary>The player confirms and pays for the next purchase of this product.</summary>
    public static void approvePayment(string productId) => approved.Add(productId);

    internal static bool pay(string productId) {
      if (!approved.Remove(productId)) return false;
      owned.Add(productId);
      return true;
    }

    internal static bool owns(string productId) => owned.Contains(productId);

    internal static void consume(string productId) => owned.Remove(productId);

    /// <summary>How many times the game showed the store's products.</summary>
    public static int storeViews { get; private set; }

    internal static void viewed() => storeViews++;

    /// <summary>A new account: nothing approved, nothing owned.</summary>
    public static void reset() {
      approved.Clear();
      owned.Clear();
      storeViews = 0;
    }
  }
}
