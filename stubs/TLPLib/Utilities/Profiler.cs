// Replacement of the library's Profiler: withUnity opens a named scope of the engine's profiler around a part of the
// work, measured only when asked for. The engine's profiler is not here; a measured scope is logged (FrameTimingScope).
namespace com.beltelor.TLPLib.Utilities {
  public static class Profiler {
    public static FrameTimingScope withUnity(string name, bool measure) => new FrameTimingScope(name, measure);
  }
}
