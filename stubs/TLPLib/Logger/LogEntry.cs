// Replacement of the library's LogEntry: a message with tags (key and value pairs) for the log and error reports.
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Logger {
  public sealed class LogEntry {
    public readonly string message;
    public readonly ImmutableArray<Tpl<string, string>> tags;
    /// <summary>Whether error reporting should get it too (there is none here: it is only logged).</summary>
    public readonly bool reportToErrorTracking;

    public LogEntry(string message, ImmutableArray<Tpl<string, string>> tags, bool reportToErrorTracking) {
      this.message = message;
      this.tags = tags;
      this.reportToErrorTracking = reportToErrorTracking;
    }

    public static LogEntry tags_(string message, ImmutableArray<Tpl<string, string>> tags, bool reportToErrorTracking) =>
      new LogEntry(message, tags, reportToErrorTracking);

    public override string ToString() =>
      tags.IsDefaultOrEmpty ? message : $"{message} [{string.Join(", ", tags.Select(t => $"{t._1}={t._2}"))}]";
  }
}
