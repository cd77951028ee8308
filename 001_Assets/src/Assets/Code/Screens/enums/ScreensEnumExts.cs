using System;
using System.Linq;
using com.beltelor.TLPLib.Data.typeclasses;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Screens.enums {
  public static class ScreensEnumExts {
    /// <summary>A screen kind's text: its name.</summary>
    public static readonly Str<ScreensEnum> str = Str.lambda<ScreensEnum>(screen => screen.ToString());

    /// <summary>The screen kind named by <paramref name="s"/> (its name in any letter case, as configs give it).</summary>
    public static Option<ScreensEnum> parseScreensEnum(this string s) {
      var name = Enum.GetNames(typeof(ScreensEnum)).FirstOrDefault(n => string.Equals(n, s, StringComparison.OrdinalIgnoreCase));
      return name == null ? Option<ScreensEnum>.None : F.some((ScreensEnum) Enum.Parse(typeof(ScreensEnum), name));
    }
  }
}
