// Replacement of the library's Val: a value that can be read (references and reactive values are ones).
namespace com.beltelor.TLPLib.Data {
  public interface Val<out A> {
    A value { get; }
  }
}
