/*
 * Turns configuration strings into WorldsDisplayMode values: parse maps six exact, case-sensitive
 * names to enum members, and the public parser chains it after the string parser.
 */
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;

namespace Assets.Code.Configuration {
  public static class WorldsDisplayMode_ {
    static Option<WorldsDisplayMode> parse([NotNull] string s) {
      switch (s) {
        case "OnlyA": return WorldsDisplayMode.OnlyA.some();
        case "OnlyB": return WorldsDisplayMode.OnlyB.some();
        case "AThenB": return WorldsDisplayMode.AThenB.some();
        case "BThenA": return WorldsDisplayMode.BThenA.some();
        case "AThenBUnlocked": return WorldsDisplayMode.AThenBUnlocked.some();
        case "BThenAUnlocked": return WorldsDisplayMode.BThenAUnlocked.some();
        // Any other text, including a different casing such as onlya, yields none instead of a
        // default mode.
        default: return F.none<WorldsDisplayMode>();
      }
    }
    
    public static readonly Config.Parser<object, WorldsDisplayMode> parser =
      Config.stringParser.flatMap(parse);
  }
}
