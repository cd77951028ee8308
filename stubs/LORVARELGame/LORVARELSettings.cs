// Replacement of the framework's LORVARELSettings: the settings each game gives the framework; so far the app's
// name (the game's own settings are not here, so it starts as the project's name; the host or a test may set it)
// and the screen the game says the player is on (for the framework's reports).
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELSettings {
    public static string appName { get; set; } = "Kids Racer";
    public static Option<string> currentScreen { get; set; }
  }
}
