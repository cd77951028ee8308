/*
 * Fills a subscribe button's price and period labels and exposes its click forwarder. The price
 * gets a trailing slash so the two labels read as one, e.g. "4.99" with Monthly shows "4.99/" and
 * "Month".
 */
using System;
using static com.beltelor.LORVARELGame.Purchases.SubscriptionIAP.GooglePlay;
using com.beltelor.TLPLib.Components;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class SubscriptionWindowSubscribeButton : MonoBehaviour {
    [SerializeField] [NotNull] Text price;
    [SerializeField] [NotNull] Text period;
    [SerializeField] [NotNull] UIClickForwarder _clickForwarder;
    public UIClickForwarder clickForwarder => _clickForwarder;

    public void setPriceText(string priceText) => 
      price.text = $"{priceText}/";

    public void setPeriod(BillingPeriod period) {
      this.period.text = periodToText(period);
    }

    /// <summary>
    /// Any BillingPeriod value without a case here throws ArgumentOutOfRangeException instead of
    /// showing an empty label.
    /// </summary>
    static string periodToText(BillingPeriod period) => 
      period switch {
        BillingPeriod.Weekly => "Week",
        BillingPeriod.Monthly => "Month",
        BillingPeriod.Quarterly => "3 Months",
        BillingPeriod.BiAnnually => "6 Months",
        BillingPeriod.Annualy => "Year",
        _ => throw new ArgumentOutOfRangeException(nameof(period), period, null)
      };
  }
}
