/*
 * Measures how long each fixed step takes, from this script's FixedUpdate until its
 * WaitForFixedUpdate coroutine resumes, and draws the result as a bar in the top-left corner.
 * FixedUpdate opens a measurement, and the coroutine or the next FixedUpdate closes it. The
 * largest time is kept until OnGUI reads it. OnGUI then clears the flags, so the next closed
 * measurement replaces the old maximum instead of being compared with it.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Code.Performance {
  class PerformanceTest : MonoBehaviour {
    static readonly WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

    bool physicsStarted;
    int physicsStep;
    float physicsStart;
    float lastDiff;

    internal void Start() {
      // Kept across scene loads so the bar keeps showing after a scene change.
      DontDestroyOnLoad(gameObject);
      StartCoroutine(test());
    }

    IEnumerator test() {
      while (true) {
        yield return waitForFixedUpdate;
        endPhysics();
      }
    }

    internal void FixedUpdate() {
      beginPhysics();
    }

    void log(string text) {
      Debug.Log(physicsStep + " " + text);
    }

    void beginPhysics() {
      physicsStep++;
      if (physicsStarted) {
        endPhysics();
      }
      physicsStarted = true;
      physicsStart = Time.realtimeSinceStartup;
    }

    void endPhysics() {
      if (physicsStarted) {
        var step = Time.realtimeSinceStartup - physicsStart;
        if (!startedRecording) {
          startedRecording = true;
          lastDiff = step;
        }
        else {
          lastDiff = Mathf.Max(lastDiff, step);
        }
      }
    }

    bool startedRecording;

    public void OnGUI() {
      startedRecording = false;
      physicsStarted = false;
      // Seconds to pixels: 1 ms becomes 100 px. For example, 0.0015 s gives 150, which draws fully
      // opaque and halfway from green to red.
      var size = lastDiff * 1000 * 100;
      var color = Color.Lerp(Color.green, Color.red, Mathf.InverseLerp(100, 200, size));
      color.a = Mathf.InverseLerp(50, 150, size);
      GUIDrawRect(new Rect(10, 10, 10, size), color);
    }

    static GUIStyle _staticRectStyle;

    public static void GUIDrawRect(Rect position, Color color) {
      if (_staticRectStyle == null) {
        _staticRectStyle = new GUIStyle();
        _staticRectStyle.normal.background = Texture2D.whiteTexture;
      }

      GUI.color = color;
      GUI.Box(position, GUIContent.none, _staticRectStyle);
      GUI.color = Color.white; // without this, some other UI might be tinted
    }
  }
}
