// Replacement of the framework's SweetPricingGroup: a group of products whose prices are tried out together. The
// game's products are in none (None) so far.
namespace com.beltelor.LORVARELGame.Purchases.sweet_pricing {
  public class SweetPricingGroup { }
}
