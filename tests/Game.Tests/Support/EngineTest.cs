/*
 * Gives each test a fresh engine state and its own data directory, and fails the test afterwards
 * if the engine loop recorded any exception. The constructor resets the static EngineLoop and
 * points its data path at a new temporary folder. Dispose snapshots the recorded exceptions,
 * resets the loop, deletes the folder and only then asserts. The helpers use reflection to fill
 * serialized or private fields up the class hierarchy, so components can be configured before
 * activation. Parallel runs are turned off because every test shares the same static loop.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
  /// <summary>
  /// Base of the tests: a fresh, empty scene for each test, run by the engine stand-in's frames.
  /// Objects are built inactive, their serialized fields set as the editor would, then activated
  /// (which is when the engine calls Awake and OnEnable).
  /// </summary>
  public abstract class EngineTest : IDisposable {
    /// <summary>
    /// A new GUID per instance keeps the folders of consecutive tests from colliding.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "kidsracer-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest() {
      EngineLoop.reset();
      EngineLoop.dataPath = dataPath;
    }

    public virtual void Dispose() {
      // The exceptions are copied before reset so this test's list is what gets checked. The
      // assertion comes last, so cleanup still runs when it fails.
      var thrown = EngineLoop.exceptions.ToArray();
      EngineLoop.reset();
      if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
      Assert.Empty(thrown);
    }

    protected static GameObject inactive(string name, int layer = 0) {
      var go = new GameObject(name) { layer = layer };
      go.SetActive(false);
      return go;
    }

    protected static T add<T>(GameObject go, params (string field, object value)[] fields) where T : Component {
      var c = go.AddComponent<T>();
      foreach (var (field, value) in fields) set(c, field, value);
      return c;
    }

    protected static void set(object target, string field, object value) => fieldInfo(target, field).SetValue(target, value);
    protected static T get<T>(object target, string field) => (T) fieldInfo(target, field).GetValue(target);

    static FieldInfo fieldInfo(object target, string field) {
      // DeclaredOnly is needed because GetField on a derived type does not return a base class's
      // private fields, so each base type is asked in turn.
      for (var t = target.GetType(); t != null; t = t.BaseType) {
        var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        if (f != null) return f;
      }
      // A misspelled field name fails loudly here instead of being ignored.
      throw new ArgumentException($"{target.GetType()} has no field {field}");
    }

    /// <summary>
    /// The method is found by name alone on the runtime type. A missing name turns into a
    /// NullReferenceException at Invoke.
    /// </summary>
    protected static T call<T>(object target, string method, params object[] args) =>
      (T) target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!.Invoke(target, args);

    /// <summary>A collider on its own object, to hit triggers with.</summary>
    protected static BoxCollider2D collider(string name, int layer = 0, string tag = "Untagged") {
      var go = new GameObject(name) { layer = layer, tag = tag };
      return go.AddComponent<BoxCollider2D>();
    }

    /// <summary>An event whose listener counts its calls into counter[0].</summary>
    protected static UnityEvent counting(int[] counter) {
      var e = new UnityEvent();
      // The counter is a one-element array so the lambda can increment a value the test still
      // holds and reads.
      e.AddListener(() => counter[0]++);
      return e;
    }

    protected static void frames(int n) => EngineLoop.frames(n);
    protected static void seconds(float s) => EngineLoop.runSeconds(s);

    /// <summary>
    /// The tolerance is absolute: expected 1 and actual 1.0005 pass, 1.002 fails.
    /// </summary>
    protected static void near(float expected, float actual, float eps = 1e-3f) =>
      Assert.True(Math.Abs(expected - actual) <= eps, $"expected {expected}, got {actual}");
    /// <summary>
    /// Vectors are compared by the length of their difference, not per component.
    /// </summary>
    protected static void near(Vector3 expected, Vector3 actual, float eps = 1e-3f) =>
      Assert.True((expected - actual).magnitude <= eps, $"expected {expected}, got {actual}");
    protected static void near(Color expected, Color actual, float eps = 1e-3f) =>
      Assert.True(
        Math.Abs(expected.r - actual.r) <= eps && Math.Abs(expected.g - actual.g) <= eps
        && Math.Abs(expected.b - actual.b) <= eps && Math.Abs(expected.a - actual.a) <= eps,
        $"expected {expected}, got {actual}");
  }
}
