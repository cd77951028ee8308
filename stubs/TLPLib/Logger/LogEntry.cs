// Replacement of the library's LogEntry: a message for the log and error reports, with tags (key and value pairs)
// or with the exception that caused it.
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Logger {
  public sealed class LogEntry {
    public readonly string message;
    public readonly ImmutableArray<Tpl<string, string>> tags;
    /// <summary>Whether error reporting should get it too (there is none here: it is only logged).</summary>
    public readonly bool reportToErrorTracking;
    public readonly Exception exception;

    public LogEntry(string message, ImmutableArray<Tpl<string, string>> tags, bool reportToErrorTracking) {
      this.message = message;
      this.tags = tags;
      this.reportToErrorTracking = reportToErrorTracking;
    }

    public LogEntry(string message, Exception exception) {
      this.message = message;
      this.exception = exception;
    }

    public static LogEntry tags_(string message, ImmutableArray<Tpl<string, string>> tags, bool reportToErrorTracking) =>
      new LogEntry(message, tags, reportToErrorTracking);

    public static LogEntry fromException(string message, Exception exception) => new LogEntry(message, exception);

    public override string ToString() =>
      (tags.IsDefaultOrEmpty ? message : $"{message} [{string.Join(", ", tags.Select(t => $"{t._1}={t._2}"))}]")
      + (exception == null ? "" : $": {exception}");
  }
}
