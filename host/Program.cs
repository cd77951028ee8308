using System;
using System.Linq;
using Assets.Code;
using UnityEngine;

namespace Host {
  /// <summary>
  /// Starts the game of the flavour KIDSRACER_FLAVOR names (fkrs, pony, advanced) in the built scene, runs frames
  /// until the start screen is up, printing each screen change and analytics event, then takes commands from
  /// standard input: `click &lt;object path&gt; [n]`, `key &lt;KeyCode&gt;`, `console [group/name]`, `frames &lt;n&gt;`,
  /// `quit`.
  /// </summary>
  public static class Program {
    public static int Main() {
      var game = new Game(FKRsGeneratedBuildInfo.flavor);
      string shown = null;
      var reported = 0;
      game.onFrame += () => {
        var events = game.loader.analytics.reported;
        for (; reported < events.Count; reported++) Console.WriteLine($"analytics: {events[reported]}");
        if (game.screen != shown) Console.WriteLine($"screen: {shown = game.screen}");
      };
      if (!game.runUntilStarted()) {
        Console.WriteLine("The game did not reach its start screen.");
        return 1;
      }
      Console.WriteLine("started");

      for (string line; (line = Console.ReadLine()) != null;) {
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) continue;
        switch (words[0]) {
          case "quit": return 0;
          case "frames" when words.Length == 2 && int.TryParse(words[1], out var n):
            game.frames(n);
            break;
          case "click" when words.Length == 2:
            var space = words[1].LastIndexOf(' '); // "<path> <n>": the n-th of several at the path
            var clicked = space > 0 && int.TryParse(words[1][(space + 1)..], out var nth)
              ? game.click(words[1][..space], nth)
              : game.click(words[1]);
            if (!clicked) Console.WriteLine($"no active object at {words[1]}");
            break;
          case "key" when words.Length == 2 && Enum.TryParse<KeyCode>(words[1], out var key):
            game.key(key);
            break;
          case "console" when !Debug.isDebugBuild:
            Console.WriteLine("the debug console is a development build's (KIDSRACER_DEVELOPMENT=1)");
            break;
          case "console" when words.Length == 1:
            foreach (var command in game.console()) Console.WriteLine(command);
            break;
          case "console":
            Console.WriteLine(game.console(words[1]).getOrElse($"no command {words[1]}"));
            break;
          default:
            Console.WriteLine("commands: click <object path> [n], key <KeyCode>, console [group/name], frames <n>, quit");
            break;
        }
      }
      return 0;
    }
  }
}
