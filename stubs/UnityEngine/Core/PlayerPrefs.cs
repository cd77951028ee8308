// Stand-in for UnityEngine.PlayerPrefs and UnityEngine.Application: preferences kept in a file under the data folder
// (EngineLoop.dataPath, from the KIDSRACER_DATA environment setting), saved on Save and at exit; the application's
// data folder (persistentDataPath, that folder), platform, play state, OpenURL and Quit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.StandIn;

namespace UnityEngine {
  public static class PlayerPrefs {
    static Dictionary<string, JsonElement> values;
    static bool dirty;

    static PlayerPrefs() => AppDomain.CurrentDomain.ProcessExit += (_, __) => Save();

    static string file => Path.Combine(EngineLoop.dataPath, "playerprefs.json");

    static Dictionary<string, JsonElement> prefs {
      get {
        if (values == null)
          values = File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
            : new Dictionary<string, JsonElement>();
        return values;
      }
    }

    static void put(string key, object value) {
      prefs[key] = JsonSerializer.SerializeToElement(value);
      dirty = true;
    }

    public static void SetInt(string key, int value) => put(key, value);
    public static void SetFloat(string key, float value) => put(key, value);
    public static void SetString(string key, string value) => put(key, value);

    public static int GetInt(string key, int defaultValue = 0) =>
      prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) =>
      prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
    public static string GetString(string key, string defaultValue = "") =>
      prefs.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;

    public static bool HasKey(string key) => prefs.ContainsKey(key);
    public static void DeleteKey(string key) => dirty |= prefs.Remove(key);
    public static void DeleteAll() {
      prefs.Clear();
      dirty = true;
    }

    public static void Save() {
      if (!dirty || values == null) return;
      Directory.CreateDirectory(EngineLoop.dataPath);
      File.WriteAllText(file, JsonSerializer.Serialize(values));
      dirty = false;
    }

    /// <summary>Saves and forgets what is loaded, as quitting the game does; the next read loads the file again.</summary>
    internal static void unload() {
      Save();
      values = null;
    }
  }

  public static class Application {
    /// <summary>The data folder, which exists.</summary>
    public static string persistentDataPath {
      get {
        Directory.CreateDirectory(EngineLoop.dataPath);
        return EngineLoop.dataPath;
      }
    }
    /// <summary>The game runs as a player, never inside the editor.</summary>
    public static bool isEditor => false;
    /// <summary>The platform the player runs on: the stand-in's `EngineLoop.platform`.</summary>
    public static RuntimePlatform platform => EngineLoop.platform;
    /// <summary>Always true: the stand-in only runs the game, there is no editor.</summary>
    public static bool isPlaying => true;
    /// <summary>Opens the page in the browser: there is none, so it goes to the stand-in's OpenedURLs.</summary>
    public static void OpenURL(string url) => OpenedURLs.all.Add(url);
    /// <summary>Asks the player to quit: the stand-in's `EngineLoop.quitRequested`, for the host to end its run.</summary>
    public static void Quit() => EngineLoop.quitRequested = true;
  }
}
