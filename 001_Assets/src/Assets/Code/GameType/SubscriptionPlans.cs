/*
 * ScriptableObject that defines three subscription plans, a shared store listing and a shared free
 * trial, 7 by default. Each plan is turned into a SubscriptionIAP lazily through toIAP. plans, all
 * and the plan0 to plan2 properties all read from those lazy values.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;
using BillingPeriod = com.beltelor.LORVARELGame.Purchases.SubscriptionIAP.GooglePlay.BillingPeriod;

namespace Assets.Code.GameType {
  /** Subscription plans SO. */
  [CreateAssetMenu(fileName = "Subscription Plans", menuName = "Game/Subscription Plans")]
  public class SubscriptionPlans : ScriptableObject {
    [SerializeField] IAPListing _listing
      = new IAPListing { title = "Unlock all ValsaVia Games" };

    [SerializeField] UnityOptionUInt _freeTrial =
      new UnityOptionUInt(7u.some());
    
    [SerializeField] SubscriptionPlan _plan0 = new SubscriptionPlan(
      new Price(149), "subscription_plan_0", BillingPeriod.Month
    );
    
    [SerializeField] SubscriptionPlan _plan1 = new SubscriptionPlan(
      new Price(399), "subscription_plan_1", BillingPeriod.Year
    );
    
    [SerializeField] SubscriptionPlan _plan2 = new SubscriptionPlan(
      new Price(599), "subscription_plan_2", BillingPeriod.Unlimited
    );

    /// <summary>
    /// The constructor only stores closures; they read the serialized fields when first forced, so
    /// plans built after Unity loads the asset use the loaded values rather than the field
    /// defaults.
    /// </summary>
    readonly LazyVal<SubscriptionIAP> plan0L, plan1L, plan2L;
    readonly LazyVal<NonEmpty<ImmutableList<SubscriptionIAP>>> plansL;
    SubscriptionPlans() {
      // ReSharper disable ImplicitlyCapturedClosure
      plan0L = F.lazy(() => toIAP(_plan0));
      plan1L = F.lazy(() => toIAP(_plan1));
      plan2L = F.lazy(() => toIAP(_plan2));
      // ReSharper restore ImplicitlyCapturedClosure
      plansL = F.lazy(() => ImmutableList.Create(plan0, plan1, plan2).toNonEmpty().get);
    }

    public SubscriptionIAP plan0 => plan0L.strict;
    public SubscriptionIAP plan1 => plan1L.strict;
    public SubscriptionIAP plan2 => plan2L.strict;
    
    public ImmutableList<SubscriptionIAP> plans => plansL.strict;
    
    /// <summary>
    /// Ids come from list position: plan0, plan1 and plan2, in that order.
    /// </summary>
    public IEnumerable<UnvalidatedIAP> all =>
      plans.Select((plan, idx) => new UnvalidatedIAP($"plan{idx}", plan));
    
    /// <summary>
    /// Every plan shares _listing and _freeTrial and has no sweet pricing group, so editing either
    /// shared field affects all three plans.
    /// </summary>
    SubscriptionIAP toIAP(SubscriptionPlan plan) => new SubscriptionIAP(
      _listing,
      plan.price,
      plan.androidSku,
      Option<SweetPricingGroup>.None,
      plan.googlePlayBillingPeriod,
      _freeTrial
    );

    /// <summary>
    /// Validates the shared free trial by passing the serialized option in as a Ref.
    /// </summary>
    public void onValidate() => SubscriptionIAP.validateFreeTrial((Ref<Option<uint>>) _freeTrial);
  }
}
