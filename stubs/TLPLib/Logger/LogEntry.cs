// Replacement of the library's LogEntry: a message to log, with the exception that caused it.
using System;

namespace com.beltelor.TLPLib.Logger {
  public sealed class LogEntry {
    public readonly string message;
    public readonly Exception exception;

    public LogEntry(string message, Exception exception) {
      this.message = message;
      this.exception = exception;
    }

    public static LogEntry fromException(string message, Exception exception) => new LogEntry(message, exception);

    public override string ToString() => $"{message}: {exception}";
  }
}
