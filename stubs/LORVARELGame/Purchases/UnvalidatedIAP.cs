// Replacement of the framework's UnvalidatedIAP: a product with the name of the field it comes from, for reports of
// products that are not set up right.
namespace com.beltelor.LORVARELGame.Purchases {
  public class UnvalidatedIAP {
    public readonly string name;
    public readonly IAP iap;

    public UnvalidatedIAP(string name, IAP iap) {
      this.name = name;
      this.iap = iap;
    }

    public UnvalidatedIAP withPrefix(string prefix) => new UnvalidatedIAP(prefix + name, iap);

    public override string ToString() => $"{name}: {iap}";
  }
}
