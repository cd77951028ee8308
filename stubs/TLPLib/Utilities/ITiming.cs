// Replacement of the library's ITiming: measures how long the parts of a long job (the game's start) take. A scope is
// opened and closed around a part (frameScope gives it as a disposable); scopeIteration counts the steps of a loop
// inside the open scope. Each closed scope is logged with its time and steps.
using System;

namespace com.beltelor.TLPLib.Utilities {
  public interface ITiming {
    void openScope(string name);
    void scopeIteration();
    void closeScope();
  }

  public static class ITimingExts {
    public static IDisposable frameScope(this ITiming timing, string name) {
      timing.openScope(name);
      return new ClosesScope(timing);
    }

    class ClosesScope : IDisposable {
      readonly ITiming timing;
      bool closed;
      public ClosesScope(ITiming timing) { this.timing = timing; }

      public void Dispose() {
        if (closed) return;
        closed = true;
        timing.closeScope();
      }
    }
  }
}
