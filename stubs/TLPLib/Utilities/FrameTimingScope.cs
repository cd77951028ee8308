// Replacement of the library's FrameTimingScope: a timed part of the work of a frame; when it is measured, disposing
// it logs how long it took.
using System;
using System.Diagnostics;
using com.beltelor.TLPLib.Logger;

namespace com.beltelor.TLPLib.Utilities {
  public class FrameTimingScope : IDisposable {
    readonly string name;
    readonly bool measured;
    readonly Stopwatch stopwatch;
    bool disposed;

    public FrameTimingScope(string name, bool measured) {
      this.name = name;
      this.measured = measured;
      if (measured) stopwatch = Stopwatch.StartNew();
    }

    public void Dispose() {
      if (disposed) return;
      disposed = true;
      if (measured) Log.d.info($"[Profiler] {name}: {stopwatch.ElapsedMilliseconds} ms");
    }
  }
}
