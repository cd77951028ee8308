/*
 * Base analytics event for an early unlock attempt; subclasses only supply the event name. It
 * stores the outcome, the remaining time, the price, the method and the item id, and flurryParams
 * turns them into string parameters.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Init {
  /// <summary>The player chose (or declined) to unlock an item early, and how.</summary>
  public abstract class AE_UnlockedByUser : IFlurryEvent {
    public enum Method : byte { Coins, RewardedAd }

    public readonly bool success;
    public readonly Duration timeRemaining;
    public readonly int price;
    public readonly Method method;
    public readonly string itemId;

    protected AE_UnlockedByUser(bool success, Duration timeRemaining, int price, Method method, string itemId) {
      this.success = success;
      this.timeRemaining = timeRemaining;
      this.price = price;
      this.method = method;
      this.itemId = itemId;
    }

    public abstract string eventName { get; }

    /// <summary>
    /// Keys are fixed strings. The int cast truncates seconds toward zero, so 12.9 seconds is
    /// reported as 12. The method is sent by its enum name, Coins or RewardedAd.
    /// </summary>
    public IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams()
        .addAnd("success", success.ToString())
        .addAnd("seconds_remaining", ((int) timeRemaining.seconds).ToString())
        .addAnd("price", price.ToString())
        .addAnd("method", method.ToString())
        .addAnd("item", itemId);

    public override string ToString() =>
      $"{GetType().Name}(success: {success}, timeRemaining: {timeRemaining}, price: {price}, method: {method}, item: {itemId})";
  }
}
