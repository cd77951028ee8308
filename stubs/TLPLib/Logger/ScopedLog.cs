// Replacement of the library's scoped log: writes to another log, naming its scope before each message.
using UnityEngine;

namespace com.beltelor.TLPLib.Logger {
  public sealed class ScopedLog : ILog {
    readonly ILog backing;
    readonly string scope;

    public ScopedLog(ILog backing, string scope) {
      this.backing = backing;
      this.scope = scope;
    }

    public Log.Level level { get => backing.level; set => backing.level = value; }
    public bool willLog(Log.Level l) => backing.willLog(l);
    public void log(Log.Level l, string message, Object context) => backing.log(l, $"[{scope}] {message}", context);
  }
}
