// Replacement of the framework's DataCollectionConsent: the law the player's data-collection consent falls under
// where they are: a global one (the player may opt out in the game) or GDPR (the player is asked in a gate). Either
// way the answer is the player's consent kept in GlobalConsent; canConsent says whether the game lets them change it.
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.user_consent {
  public abstract class DataCollectionConsent {
    public sealed class Global : DataCollectionConsent {
      public readonly bool canConsent;
      public Global(bool canConsent) { this.canConsent = canConsent; }
    }

    public sealed class GDPR : DataCollectionConsent {
      public readonly bool canConsent;
      public GDPR(bool canConsent) { this.canConsent = canConsent; }
    }

    DataCollectionConsent() { }

    public Option<Global> asGlobal => this is Global g ? F.some(g) : F.none<Global>();
    public Option<GDPR> asGDPR => this is GDPR g ? F.some(g) : F.none<GDPR>();

    /// <summary>Whether ad networks may use the player's data.</summary>
    public IRxVal<DataCollection> adTargetingDataCollectionAllowed =>
      GlobalConsent.dataCollectionAllowedGlobal.map(allowed => allowed ? DataCollection.Allowed : DataCollection.Denied);
  }
}
