// Replacement of the library's DConsole: the developer console. It keeps the commands registered with it, each
// under its registrar's prefix; there is no console window here to list or run them.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Components.DebugConsole {
  public class DConsole {
    public static readonly DConsole instance = new DConsole();

    internal readonly List<(string prefix, string name, Action run)> commands = new List<(string, string, Action)>();

    public DConsoleRegistrar registrarFor(string prefix) => new DConsoleRegistrar(this, prefix);
  }
}
