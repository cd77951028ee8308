// Replacement of the framework's cross-promotion analytics event: the list of the maker's games was opened (in the
// game, or in the store's listing when the game has no list).
using System.Collections.Generic;

namespace com.beltelor.LORVARELGame.Analytics {
  public class AE_XPromo_ListingOpened : IFlurryEvent {
    public enum Kind : byte { InGame, Regular }

    public readonly string fromScreen;
    public readonly Kind kind;

    public AE_XPromo_ListingOpened(string fromScreen, Kind kind = Kind.InGame) {
      this.fromScreen = fromScreen;
      this.kind = kind;
    }

    public string eventName => "xpromo_listing_opened";
    public IDictionary<string, string> flurryParams() =>
      new Dictionary<string, string> { { "from_screen", fromScreen }, { "kind", kind.ToString() } };

    public override string ToString() => $"{nameof(AE_XPromo_ListingOpened)}({fromScreen}, {kind})";
  }
}
