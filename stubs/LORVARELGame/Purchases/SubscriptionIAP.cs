// Replacement of the framework's SubscriptionIAP: a subscription, billed each period on Google Play, that may start
// with free days.
using System;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.unity_serialization;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable]
  public class SubscriptionIAP : IAP {
    public override Type type => Type.SUBSCRIPTION;

    public static class GooglePlay {
      /// <summary>How often the subscription is billed. The files name some periods twice (Month and Monthly,
      /// Year and Annualy): those are one period each.</summary>
      public enum BillingPeriod {
        Weekly, Month, Quarterly, BiAnnually, Year, Unlimited,
        Monthly = Month, Annualy = Year
      }
    }

    /// <summary>Google Play's shortest free trial, in days.</summary>
    const uint MIN_FREE_TRIAL_DAYS = 3;

    public readonly GooglePlay.BillingPeriod googlePlayBillingPeriod;
    public readonly Option<uint> freeTrialDays;

    public SubscriptionIAP(
      IAPListing listing, Price price, string androidSku, Option<SweetPricingGroup> sweetPricing,
      GooglePlay.BillingPeriod googlePlayBillingPeriod, UnityOptionUInt freeTrial
    ) : base(listing, price, androidSku, sweetPricing) {
      this.googlePlayBillingPeriod = googlePlayBillingPeriod;
      freeTrialDays = freeTrial.value;
    }

    /// <summary>Mends a free trial Google Play would not take: 0 days is no trial; fewer days than its minimum
    /// become the minimum.</summary>
    public static void validateFreeTrial(Ref<Option<uint>> freeTrial) {
      foreach (var days in freeTrial.value) {
        if (days == 0) freeTrial.value = Option<uint>.None;
        else if (days < MIN_FREE_TRIAL_DAYS) {
          Log.d.warn($"A free trial of {days} days is shorter than Google Play's {MIN_FREE_TRIAL_DAYS}: made {MIN_FREE_TRIAL_DAYS}");
          freeTrial.value = F.some(MIN_FREE_TRIAL_DAYS);
        }
      }
    }
  }
}
