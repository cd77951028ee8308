// Replacement of the library's Str typeclass: s() gives a value's text as shown to the player; for other types a
// Str instance says how (Str.lambda makes one from a function).
using System.Globalization;

namespace com.beltelor.TLPLib.Data.typeclasses {
  public interface Str<in A> {
    string s(A a);
  }

  public static class Str {
    public static string s(this int a) => a.ToString(CultureInfo.InvariantCulture);
    public static string s(this scenes.SceneName a) => a.name;
    public static string s<A>(this A a, Str<A> str) => str.s(a);

    public static Str<A> lambda<A>(System.Func<A, string> show) => new LambdaStr<A>(show);

    class LambdaStr<A> : Str<A> {
      readonly System.Func<A, string> show;
      public LambdaStr(System.Func<A, string> show) { this.show = show; }
      public string s(A a) => show(a);
    }
  }
}
