using System;
using System.IO;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// Developer tool that Main creates in testing builds on desktop: F12 saves a screenshot into the game's data
  /// folder, named by the time it was taken. It stays across scene loads.
  /// </summary>
  public class TakeScreenshot : MonoBehaviour {
    void Awake() => DontDestroyOnLoad(gameObject);

    void Update() {
      if (!Input.GetKeyDown(KeyCode.F12)) return;
      var path = Path.Combine(Application.persistentDataPath, $"screenshot-{DateTime.Now:yyyyMMdd-HHmmss-fff}.png");
      ScreenCapture.CaptureScreenshot(path);
      Debug.Log($"Screenshot saved to {path}");
    }
  }
}
