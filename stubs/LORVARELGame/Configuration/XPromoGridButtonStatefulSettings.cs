// Replacement of the framework's XPromoGridButtonStatefulSettings: a promoted game with what this device knows of it:
// whether it is installed, and whether it is new to the player. A game is new until the game clears the flag (kept
// in the player's prefs); on the first cross-promotion start none is new.
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;

namespace com.beltelor.LORVARELGame.Configuration {
  public sealed class XPromoGridButtonStatefulSettings {
    public readonly XPromoGridButtonSettings gridButtonSettings;
    public readonly bool isInstalled;
    public readonly IRxRef<bool> isNew;

    public XPromoGridButtonStatefulSettings(XPromoGridButtonSettings gridButtonSettings, bool firstXPromoInit, bool isInstalled) {
      this.gridButtonSettings = gridButtonSettings;
      this.isInstalled = isInstalled;
      var isNewPref = PrefVal.player.boolean($"xpromo-new-{gridButtonSettings.bundleIdentifier}", true);
      if (firstXPromoInit) isNewPref.value = false;
      isNew = isNewPref;
    }

    public override string ToString() =>
      $"{nameof(XPromoGridButtonStatefulSettings)}({gridButtonSettings}, installed: {isInstalled}, new: {isNew.value})";
  }
}
