// Stand-in for UnityEngine.Debug: the engine's log, written to the console.
using System;

namespace UnityEngine {
  public static class Debug {
    public static void Log(object message) => write("Log", message);
    public static void Log(object message, Object context) => write("Log", message);
    public static void LogWarning(object message) => write("Warning", message);
    public static void LogWarning(object message, Object context) => write("Warning", message);
    public static void LogError(object message) => write("Error", message);
    public static void LogError(object message, Object context) => write("Error", message);
    public static void LogException(Exception exception) => write("Exception", exception);
    public static void LogException(Exception exception, Object context) => write("Exception", exception);

    /// <summary>Whether the game is a development build: the stand-in's EngineLoop.developmentBuild.</summary>
    public static bool isDebugBuild => StandIn.EngineLoop.developmentBuild;

    /// <summary>Draws nothing: there is no scene view.</summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    public static void DrawLine(Vector3 start, Vector3 end) { }

    static void write(string level, object message) => Console.Error.WriteLine($"[{level}] {message}");
  }
}
