// Replacement of the library's DConsole: the developers' in-game debug console. Scripts add their commands when it
// is shown (onShow, raised by show(): the library's gesture that opens it, here the host's `console` command); each
// command is kept by its group and name with what it runs. Players never open it.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.dispose;

namespace com.beltelor.TLPLib.Components.DebugConsole {
  public class DConsole {
    public static readonly DConsole instance = new DConsole();
    /// <summary>The two answers of a yes/no setting, for a command each.</summary>
    public static readonly bool[] bools = { false, true };

    public event Action<DConsole> onShow;

    /// <summary>Opens the console: the scripts listening add their commands.</summary>
    public void show() => onShow?.Invoke(this);

    /// <summary>Commands by "group/name"; running one gives the text the console shows.</summary>
    public readonly Dictionary<string, Fn<string>> commands = new Dictionary<string, Fn<string>>();

    public DConsoleRegistrar registrarFor(string group) => new DConsoleRegistrar(this, group);
  }

  public class DConsoleRegistrar {
    readonly DConsole console;
    readonly string group;

    public DConsoleRegistrar(DConsole console, string group) {
      this.console = console;
      this.group = group;
    }

    /// <summary>Disposing the returned subscription takes the command away again.</summary>
    public ISubscription register(string name, Fn<string> run) {
      var key = $"{group}/{name}";
      console.commands[key] = run;
      return new Subscription(() => {
        if (console.commands.TryGetValue(key, out var current) && current == run) console.commands.Remove(key);
      });
    }

    public ISubscription register(string name, Action run) => register(name, () => { run(); return ""; });

    /// <summary>A command showing the setting and one turning it over.</summary>
    public void registerToggle(string name, Reactive.IRxRef<bool> setting) {
      register($"{name}?", () => setting.value);
      register($"Toggle {name}", () => { setting.value = !setting.value; return $"{setting.value}"; });
    }

    public void register<A>(string name, Fn<A> run) => register(name, () => $"{run()}");

    /// <summary>Commands showing the number and adding or taking one.</summary>
    public void registerNumeric<A>(string name, Data.Ref<A> number, Data.typeclasses.Numeric<A> numeric) {
      register($"{name}?", () => number.value);
      register($"{name} + 1", () => number.value = numeric.add(number.value, numeric.one));
      register($"{name} - 1", () => number.value = numeric.subtract(number.value, numeric.one));
    }

    /// <summary>A command for each value of the flag, setting it (and telling <paramref name="onSet"/>, when given).</summary>
    public void registerBools(string name, Data.Ref<bool> flag, Action<bool> onSet) {
      foreach (var value in DConsole.bools)
        register($"{name}: {value}", () => {
          flag.value = value;
          onSet?.Invoke(value);
        });
    }

    /// <summary>Commands setting the optional flag to None or to each value.</summary>
    public void registerBools(string name, Data.Ref<Functional.Option<bool>> flag, Action<Functional.Option<bool>> onSet) {
      register($"{name}: None", () => {
        flag.value = Functional.Option<bool>.None;
        onSet?.Invoke(flag.value);
      });
      foreach (var value in DConsole.bools)
        register($"{name}: {value}", () => {
          flag.value = Functional.F.some(value);
          onSet?.Invoke(flag.value);
        });
    }

    /// <summary>A command on an object that may not be there yet: it runs only when it is.</summary>
    public void register<Obj>(string name, Fn<Option<Obj>> obj, Action<Obj> run) =>
      register(name, () => obj().fold("not there", o => { run(o); return ""; }));

    public void register<Obj, A>(string name, Fn<Option<Obj>> obj, Fn<Obj, A> run) =>
      register(name, () => obj().fold("not there", o => $"{run(o)}"));
  }
}
