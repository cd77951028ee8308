using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Init;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host {
  /// <summary>The game started in the built scene, run frame by frame as the engine would, with pointer clicks, keys
  /// and the debug console.</summary>
  public class Game {
    public readonly Loader loader;
    /// <summary>Called after each frame.</summary>
    public event Action onFrame;

    public Game(GameFlavor flavor) { loader = Scene.build(flavor); }

    /// <summary>The screen the player is on, once the game knows it.</summary>
    public string screen => loader.currentScreen.fold((string) null, s => s.screenName);

    public void frames(int n) {
      for (var i = 0; i < n; i++) {
        EngineLoop.frame();
        onFrame?.Invoke();
      }
    }

    /// <summary>Runs frames until the start screen is up (at most maxFrames); whether it is.</summary>
    public bool runUntilStarted(int maxFrames = 1000) {
      for (var i = 0; i < maxFrames && !loader.finished; i++) frames(1);
      if (loader.finished) frames(1);
      return loader.finished;
    }

    /// <summary>A pointer click at the middle of the active object at the path ("Main/screens/start/_start");
    /// false when there is none.</summary>
    public bool click(string path) => click(GameObject.Find(path));

    /// <summary>A pointer click on the n-th (from 1) of the active objects at the path, in the order of the children
    /// (the second world: "Main/screens/worldSelect/_worldsParent/_worldButtonPrefab(Clone)/background", 2); false
    /// when there are fewer.</summary>
    public bool click(string path, int n) {
      var found = all(path);
      return n >= 1 && n <= found.Length && click(found[n - 1]);
    }

    /// <summary>The active objects at the path, in the order of the children.</summary>
    static GameObject[] all(string path) {
      var names = path.Split('/');
      var found = GameObject.FindObjectsOfType<GameObject>().Where(g => g.name == names[0]).Select(g => g.transform);
      foreach (var name in names.Skip(1))
        found = found.SelectMany(t => t.Cast<Transform>()).Where(c => c.name == name && c.gameObject.activeInHierarchy);
      return found.Select(t => t.gameObject).ToArray();
    }

    /// <summary>A pointer click at the middle of the object (one of several of a name); false when there is none.</summary>
    public bool click(GameObject go) {
      if (!press(go)) return false;
      frames(1);
      Mouse.release();
      frames(1);
      return true;
    }

    /// <summary>The pointer pressed at the middle of the active object at the path and held there (until
    /// Mouse.release()); false when there is none.</summary>
    public bool press(string path) => press(GameObject.Find(path));

    /// <summary>The pointer pressed at the middle of the object and held there; false when there is none.</summary>
    public bool press(GameObject go) {
      if (go == null || !go.activeInHierarchy) return false;
      var at = go.transform.position;
      if (go.transform is RectTransform rt) {
        var r = rt.rect;
        at = rt.TransformPoint(new Vector3(r.x + r.width / 2, r.y + r.height / 2));
      }
      Mouse.press(at);
      return true;
    }

    /// <summary>The key pressed for one frame (Escape is Android's back button).</summary>
    public void key(KeyCode key) {
      Keyboard.press(key);
      frames(1);
    }

    /// <summary>Shows the debug console (its scripts add their commands); the commands by "group/name". The console is
    /// a developers' tool: a development build's only, none in a player's.</summary>
    public IEnumerable<string> console() {
      if (!Debug.isDebugBuild) return Enumerable.Empty<string>();
      DConsole.instance.show();
      return DConsole.instance.commands.Keys.OrderBy(k => k);
    }

    /// <summary>Runs the console's command ("FKRsStateModel/Add coins"), showing the console first when it does not
    /// have it yet; its answer, None when there is no such command or no console (not a development build).</summary>
    public Option<string> console(string command) {
      if (!Debug.isDebugBuild) return Option<string>.None;
      if (!DConsole.instance.commands.ContainsKey(command)) DConsole.instance.show();
      return DConsole.instance.commands.TryGetValue(command, out var run) ? F.some(run()) : Option<string>.None;
    }
  }
}
