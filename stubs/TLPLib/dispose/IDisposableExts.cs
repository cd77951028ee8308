// Replacement of the library's operations on disposables.
using System;

namespace com.beltelor.TLPLib.dispose {
  public static class IDisposableExts {
    /// <summary>Gives the disposable to the tracker and returns it.</summary>
    public static A track<A>(this A disposable, IDisposableTracker tracker) where A : IDisposable {
      tracker.track(disposable);
      return disposable;
    }
  }
}
