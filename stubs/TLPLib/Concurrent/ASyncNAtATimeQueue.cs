// Replacement of the library's ASyncNAtATimeQueue: asynchronous tasks run in the order queued, at most N at a time;
// the next one starts when a running one completes.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Concurrent {
  public sealed class ASyncNAtATimeQueue<A, B> {
    readonly Fn<A, Future<B>> execute;
    readonly int maxTasks;
    readonly Queue<(A input, Promise<B> promise)> waiting = new Queue<(A, Promise<B>)>();
    int running;

    public ASyncNAtATimeQueue(Fn<A, Future<B>> execute, int maxTasks) {
      this.execute = execute;
      this.maxTasks = maxTasks;
    }

    /// <summary>Queues the task; the future completes with its result.</summary>
    public Future<B> enqueue(A input) {
      var future = Future<B>.async(out var promise);
      waiting.Enqueue((input, promise));
      runNext();
      return future;
    }

    void runNext() {
      while (running < maxTasks && waiting.Count > 0) {
        var (input, promise) = waiting.Dequeue();
        running++;
        execute(input).onComplete(b => {
          running--;
          promise.complete(b);
          runNext();
        });
      }
    }
  }

  public static class ASyncNAtATimeQueue {
    public static ASyncNAtATimeQueue<A, B> a<A, B>(Fn<A, Future<B>> execute, int maxTasks) =>
      new ASyncNAtATimeQueue<A, B>(execute, maxTasks);
  }
}
