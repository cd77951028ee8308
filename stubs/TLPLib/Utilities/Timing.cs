// Replacement of the library's Timing: the ITiming that keeps its open scopes on a stack and logs each one as it
// closes (nested scopes by their full path), with the time it took and the steps counted in it.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.TLPLib.Utilities {
  public class Timing : ITiming {
    class Scope {
      public readonly string name;
      public readonly Stopwatch stopwatch = Stopwatch.StartNew();
      public int iterations;
      public Scope(string name) { this.name = name; }
    }

    readonly ILog log;
    readonly Stack<Scope> scopes = new Stack<Scope>();

    public Timing(ILog log) { this.log = log; }

    public void openScope(string name) => scopes.Push(new Scope(name));

    public void scopeIteration() {
      if (scopes.Count > 0) scopes.Peek().iterations++;
    }

    public void closeScope() {
      if (scopes.Count == 0) {
        log.error("Timing: closing a scope when none is open");
        return;
      }
      var path = string.Join("/", scopes.Reverse().Select(s => s.name));
      var scope = scopes.Pop();
      if (log.isDebug())
        log.debug($"[Timing] {path}: {scope.stopwatch.ElapsedMilliseconds} ms, {scope.iterations} iterations");
    }
  }
}
