/*
 * A dirt-prefab asset plus a per-car Init. Init listens to splash events from every
 * WaterFloatSimple under the car and keeps only mud-tagged ones. It throttles them to one per
 * second and spawns a random dirt prefab for each. The subscription is not tied to any object, so
 * Dispose is what ends it.
 */
using System;
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.GamePlugins {
  [CreateAssetMenu(menuName = "Game/Screen dirt data")]
  [AdvancedInspector(true)]
  public class ScreenDirtData : ScriptableObject {
    /// <summary>
    /// The array must be non-empty because spawn picks a random element and unwraps it with get.
    /// </summary>
    [SerializeField, NotNull, NonEmpty] GameObject[] dirtPrefabs;

    public class Init : IDisposable {
      readonly ScreenDirtData backing;
      readonly ISubscription subscription;

      public Init(ScreenDirtData backing, BaseCar car) {
        this.backing = backing;
        subscription = car.GetComponentsInChildren<WaterFloatSimple>()
          .Select(c => c.splash).ToArray().joinAll()
          .filter(t => t.CompareTag(unity_setting_handles.Tags.mud))
          .onceEvery(1.second())
          .subscribe(NoOpDisposableTracker.instance, _ => spawn());
      }

      void spawn() {
        Instantiate(backing.dirtPrefabs.random().get);
      }

      public void Dispose() => subscription.unsubscribe();
    }
  }
}
