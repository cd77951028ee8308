// Replacement of the library's Operator: a comparison chosen in the editor.
namespace com.beltelor.TLPLib.Compare {
  public enum Operator { Equal, NotEqual, Less, LessOrEqual, More, MoreOrEqual }
}
