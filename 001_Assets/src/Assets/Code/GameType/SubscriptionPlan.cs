/*
 * Serializable description of one subscription option: its price, Android SKU and Google Play
 * billing period, exposed through getters.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;
using BillingPeriod = com.beltelor.LORVARELGame.Purchases.SubscriptionIAP.GooglePlay.BillingPeriod;

namespace Assets.Code.GameType {
  [Serializable]
  public class SubscriptionPlan {
    [SerializeField] Price _price;
    [SerializeField] string _androidSku;
    [SerializeField] 
    BillingPeriod _googlePlayBillingPeriod;

    public Price price => _price;
    public string androidSku => _androidSku;
    public BillingPeriod googlePlayBillingPeriod => _googlePlayBillingPeriod;

    /// <summary>
    /// Used for the field defaults in SubscriptionPlans; Unity overwrites these fields with the
    /// serialized values when an asset is loaded.
    /// </summary>
    public SubscriptionPlan(Price price, string androidSku, BillingPeriod googlePlayBillingPeriod) {
      _price = price;
      _androidSku = androidSku;
      _googlePlayBillingPeriod = googlePlayBillingPeriod;
    }
  }
}
