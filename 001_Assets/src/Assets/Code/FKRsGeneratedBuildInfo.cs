using System;

namespace Assets.Code {
  /// <summary>
  /// The game's build information. Unity's build step generates it per build; here the KIDSRACER_FLAVOR setting
  /// chooses the flavour: "fkrs", "pony" or "advanced" (fkrs when unset).
  /// </summary>
  public static class FKRsGeneratedBuildInfo {
    public static GameFlavor flavor {
      get {
        var setting = Environment.GetEnvironmentVariable("KIDSRACER_FLAVOR");
        switch (setting?.Trim().ToLowerInvariant()) {
          case null: case "": case "fkrs": return GameFlavor.FKRS;
          case "pony": return GameFlavor.CRASH;
          case "advanced": return GameFlavor.ADVANCED;
          default: throw new ArgumentException($"KIDSRACER_FLAVOR: unknown flavour '{setting}' (fkrs, pony or advanced)");
        }
      }
    }
  }
}
