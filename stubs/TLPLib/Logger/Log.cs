// Replacement of the library's logger: levels, the default log and the calls the game makes; it writes to
// the engine's Debug log.
using System;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.TLPLib.Logger {
  public interface ILog {
    Log.Level level { get; set; }
    bool willLog(Log.Level l);
    void log(Log.Level l, string message, Object context);
  }

  public static class Log {
    public enum Level : byte { NONE = 0, ERROR = 1, WARN = 2, INFO = 3, DEBUG = 4, VERBOSE = 5 }

    /// <summary>The default log.</summary>
    public static ILog d { get; set; } = new DebugLog();
    public static ILog @default => d;

    class DebugLog : ILog {
      public Level level { get; set; } = Level.INFO;
      public bool willLog(Level l) => l <= level;

      public void log(Level l, string message, Object context) {
        if (!willLog(l)) return;
        var line = $"[{l}] {message}";
        switch (l) {
          case Level.ERROR: Debug.LogError(line, context); break;
          case Level.WARN: Debug.LogWarning(line, context); break;
          default: Debug.Log(line, context); break;
        }
      }
    }
  }

  public static class ILogExts {
    public static bool isDebug(this ILog log) => log.willLog(Log.Level.DEBUG);
    public static bool isInfo(this ILog log) => log.willLog(Log.Level.INFO);
    public static bool isWarn(this ILog log) => log.willLog(Log.Level.WARN);

    public static void log(this ILog log, Log.Level l, string message) => log.log(l, message, null);
    /// <summary>A log that writes to this one with "[scope] " before each message.</summary>
    public static ILog withScope(this ILog log, string scope) => new ScopedLog(log, scope);

    public static void debug(this ILog log, string message, Object context = null) => log.log(Log.Level.DEBUG, message, context);
    public static void info(this ILog log, string message, Object context = null) => log.log(Log.Level.INFO, message, context);
    public static void warn(this ILog log, string message, Object context = null) => log.log(Log.Level.WARN, message, context);
    public static void error(this ILog log, string message, Object context = null) => log.log(Log.Level.ERROR, message, context);
    /// <summary>The message and the exception that caused it.</summary>
    public static void error(this ILog log, string message, Exception exception, Object context = null) =>
      log.log(Log.Level.ERROR, $"{message}\n{exception}", context);
    public static void error(this ILog log, ErrorMsg message) => log.log(Log.Level.ERROR, message.s, message.context);
    public static void error(this ILog log, Exception exception, Object context = null) =>
      log.log(Log.Level.ERROR, exception.ToString(), context);
    public static void error(this ILog log, LogEntry entry, Object context = null) =>
      log.log(Log.Level.ERROR, entry.ToString(), context);
  }
}
