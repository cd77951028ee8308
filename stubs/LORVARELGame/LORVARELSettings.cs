// Replacement of the framework's LORVARELSettings: the settings each game gives the framework; so far the app's
// name (the game's own settings are not here, so it starts as the project's name; the host or a test may set it).
namespace com.beltelor.LORVARELGame {
  public static class LORVARELSettings {
    public static string appName { get; set; } = "Kids Racer";
  }
}
