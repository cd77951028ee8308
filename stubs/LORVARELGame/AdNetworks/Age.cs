// Replacement of the framework's Age: the player's age in years, as ad targeting takes it.
namespace com.beltelor.LORVARELGame.AdNetworks {
  public struct Age {
    public readonly int years;
    public Age(int years) { this.years = years; }
    public override string ToString() => $"{nameof(Age)}({years})";
  }
}
