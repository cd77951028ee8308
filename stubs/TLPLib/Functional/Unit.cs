// Replacement of the library's Unit: the one value of "nothing".
namespace com.beltelor.TLPLib.Functional {
  public struct Unit {
    public static readonly Unit _ = new Unit();
    public static readonly Unit instance = _;
    public override string ToString() => "()";
  }
}
