// Replacement of the library's ICachedBlob: one value kept in storage, read back, replaced or removed.
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.caching {
  public interface ICachedBlob<A> {
    /// <summary>The stored value (the default one while nothing is stored); a failure if what is stored is not a
    /// value; None when the storage cannot be read.</summary>
    Option<Try<A>> read();
    Try<Unit> store(A data);
    /// <summary>Removes the stored value: reading gives the default one again.</summary>
    Try<Unit> clear();
  }
}
