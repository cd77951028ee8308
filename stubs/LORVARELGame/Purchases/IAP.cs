// Replacement of the framework's IAP: a product the game sells in the platform's store, known by its store id.
using System;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable]
  public abstract class IAP {
    public enum StoreKind { GooglePlay, AppStore }
    /// <summary>How the store keeps a product: a PRODUCT is consumed once used, the others stay owned.</summary>
    public enum Type { PRODUCT, PERMANENT, SUBSCRIPTION }

    /// <summary>The store a build sells through; Google Play gives the key its purchases are signed with.</summary>
    public class Store {
      public readonly StoreKind storeKind;
      public readonly string googlePlayPublicKey;

      public Store(StoreKind storeKind, string googlePlayPublicKey) {
        this.storeKind = storeKind;
        this.googlePlayPublicKey = googlePlayPublicKey;
      }
    }

    [SerializeField] IAPListing _listing;
    [SerializeField] Price _price;
    [SerializeField] string _uniqueId;
    public readonly Option<SweetPricingGroup> sweetPricing;

    public IAPListing listing => _listing;
    /// <summary>The store listing (title) in the game's default language: the one listing kept here.</summary>
    public IAPListing defaultLanguageListing => _listing;
    public Price price => _price;
    /// <summary>The product's id in the store.</summary>
    public string uniqueId => _uniqueId;
    public virtual Type type => Type.PERMANENT;
    /// <summary>Owning the product turns the ads off.</summary>
    public virtual bool onPurchaseDisablesAds => false;

    protected IAP(IAPListing listing, Price price, string uniqueId, Option<SweetPricingGroup> sweetPricing) {
      _listing = listing;
      _price = price;
      _uniqueId = uniqueId;
      this.sweetPricing = sweetPricing;
    }

    /// <summary>Store ids are lower-case letters, digits, '_' and '.', starting with a letter or digit.</summary>
    public void onValidate() {
      if (_uniqueId == null || !Regex.IsMatch(_uniqueId, "^[a-z0-9][a-z0-9_.]*$"))
        Log.d.error($"{GetType().Name}: '{_uniqueId}' is not a valid store product id");
    }

    public override string ToString() => $"{GetType().Name}({_uniqueId})";
  }
}
