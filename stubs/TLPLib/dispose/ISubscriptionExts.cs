// Replacement of the library's operations on subscriptions.
namespace com.beltelor.TLPLib.dispose {
  public static class ISubscriptionExts {
    /// <summary>One subscription that ends both.</summary>
    public static ISubscription join(this ISubscription a, ISubscription b) =>
      new Subscription(() => {
        a.unsubscribe();
        b.unsubscribe();
      });
  }
}
