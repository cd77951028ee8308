// Replacement of the framework's delayed-init part: `init` gives the part once what it needs is there.
using System;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame.Init {
  public class DelayedInitSubsystem<A> : IDelayedInitSubsystem<A> {
    readonly Fn<Option<A>> init;
    readonly Promise<A> promise;
    public Future<A> future { get; }

    public DelayedInitSubsystem(Fn<Option<A>> init) {
      this.init = init;
      future = Future<A>.async(out promise);
    }

    public Option<A> tryInit() {
      if (future.value.isSome) return future.value;
      foreach (var a in init()) promise.complete(a);
      return future.value;
    }
  }
}
