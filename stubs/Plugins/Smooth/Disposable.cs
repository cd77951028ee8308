// Stand-in for Smooth.Foundations' Disposable: a value with the action that gives it back.
using System;

namespace Smooth.Dispose {
  public static class Disposable {
    /// <summary>A value not taken from a pool, with what disposing it does.</summary>
    public static Disposable<T> unpooled<T>(T value, Action<T> release) => new Disposable<T>(value, release);
  }

  /// <summary>
  /// Never pooled here, unlike Smooth's Disposable&lt;T&gt;.
  /// </summary>
  public sealed class Disposable<T> : IDisposable<T> {
    public T value { get; }
    Action<T> release;

    public Disposable(T value, Action<T> release) {
      this.value = value;
      this.release = release;
    }

    /// <summary>The value with what disposing it does.</summary>
    public static Disposable<T> Borrow(T value, Action<T> release) => new Disposable<T>(value, release);

    public void Dispose() {
      var r = release;
      release = null;
      r?.Invoke(value);
    }
  }
}
