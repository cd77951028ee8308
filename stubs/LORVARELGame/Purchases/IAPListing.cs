// Replacement of the framework's IAPListing: how a product is listed in the store.
using System;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable]
  public class IAPListing {
    public string title;
  }
}
