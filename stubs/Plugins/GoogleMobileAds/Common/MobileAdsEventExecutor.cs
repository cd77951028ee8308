// Stand-in for GoogleMobileAds.Common.MobileAdsEventExecutor: a script on its own object that runs the actions
// queued to it (ad events) in its next Update, on the engine's main loop. Its object outlives the scenes that load
// (the ads it answers for do).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Common {
  public class MobileAdsEventExecutor : MonoBehaviour {
    static MobileAdsEventExecutor instance;
    static readonly List<Action> queue = new List<Action>();

    public static void Initialize() {
      if (instance) return;
      instance = new GameObject("MobileAdsMainThreadExecuter").AddComponent<MobileAdsEventExecutor>();
      DontDestroyOnLoad(instance.gameObject);
    }

    public static void ExecuteInUpdate(Action action) {
      lock (queue) queue.Add(action);
    }

    internal static void reset() {
      lock (queue) queue.Clear();
      instance = null;
    }

    void Update() {
      Action[] toRun;
      lock (queue) {
        toRun = queue.ToArray();
        queue.Clear();
      }
      foreach (var action in toRun) action();
    }
  }
}
