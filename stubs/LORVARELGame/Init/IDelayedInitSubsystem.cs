// Replacement of the framework's IDelayedInitSubsystem: a part of the framework that starts when the game first tries
// it (tryInit) and can start; its future completes then. A part made from another (map) starts when that one has and
// the function gives its value.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.LORVARELGame.Init {
  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
    /// <summary>Starts the part unless it runs already; None while it can't start yet.</summary>
    Option<A> tryInit();
  }

  public static class IDelayedInitSubsystemExts {
    public static IDelayedInitSubsystem<B> map<A, B>(this IDelayedInitSubsystem<A> part, string name, Fn<A, Option<B>> f) =>
      new DelayedInitSubsystem<B>(() => part.tryInit().flatMap(a => {
        var b = f(a);
        if (Log.d.isDebug()) Log.d.debug($"{name}: {(b.isSome ? "started" : "can't start yet")}");
        return b;
      }));
  }
}
