// Replacement of the library's TimeScale: which clock a delay is counted on.
namespace com.beltelor.TLPLib.Concurrent {
  public enum TimeScale : byte {
    /// <summary>Game time, slowed or stopped by <c>Time.timeScale</c>.</summary>
    Unity,
    /// <summary>Time that runs on whatever <c>Time.timeScale</c> is.</summary>
    Unscaled
  }
}
