// Replacement of the library's ILoader: something that gives an item, at once or in the background.
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.ResourceReference {
  public interface ILoader<A> {
    /// <summary>The item; fails when it cannot be had.</summary>
    A loadSync();
    /// <summary>The loading operation and the item when it is loaded.</summary>
    Tpl<IAsyncOperation, Future<A>> loadASync();
  }
}
