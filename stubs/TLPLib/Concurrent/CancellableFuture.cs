// Replacement of the library's CancellableFuture: a future with a way to stop the work that completes it.
using System;

namespace com.beltelor.TLPLib.Concurrent {
  public sealed class CancellableFuture<A> {
    public readonly Future<A> future;
    readonly Action onCancel;

    public CancellableFuture(Future<A> future, Action onCancel) {
      this.future = future;
      this.onCancel = onCancel;
    }

    /// <summary>Stops the work, unless the future is complete already; returns whether it did.</summary>
    public bool cancel() {
      if (future.isCompleted) return false;
      onCancel();
      return true;
    }

    /// <summary>The future alone: the work is no longer stopped through it.</summary>
    public Future<A> asNonCancellable() => future;
  }
}
