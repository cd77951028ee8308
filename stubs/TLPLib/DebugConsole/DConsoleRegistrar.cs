// Replacement of the library's DConsoleRegistrar: registers commands in the developer console under one prefix.
using System;
using com.beltelor.TLPLib.dispose;

namespace com.beltelor.TLPLib.Components.DebugConsole {
  public class DConsoleRegistrar {
    readonly DConsole console;
    readonly string prefix;

    public DConsoleRegistrar(DConsole console, string prefix) {
      this.console = console;
      this.prefix = prefix;
    }

    /// <summary>Adds the command; unsubscribing removes it.</summary>
    public ISubscription register(string name, Action run) {
      var command = (prefix, name, run);
      console.commands.Add(command);
      return new Subscription(() => console.commands.Remove(command));
    }
  }
}
