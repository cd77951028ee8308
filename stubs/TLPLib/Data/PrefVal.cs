// Replacement of the library's PrefVal: a reactive value kept in PlayerPrefs under a key, read once and written
// through on every change.
using System;
using System.Globalization;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public sealed class PrefVal<A> : IRxRef<A> {
    readonly RxRef<A> backing;
    readonly Action<A> write;

    public PrefVal(A initial, Action<A> write) {
      backing = new RxRef<A>(initial);
      this.write = write;
    }

    public A value {
      get => backing.value;
      set {
        write(value);
        backing.value = value;
      }
    }

    public ISubscription subscribe(IDisposableTracker tracker, Action<A> onEvent) => backing.subscribe(tracker, onEvent);
    public override string ToString() => $"PrefVal({value})";
  }

  public static class PrefVal {
    /// <summary>Values kept in the engine's PlayerPrefs.</summary>
    public static readonly PrefValStorage player = new PrefValStorage();
  }

  public sealed class PrefValStorage {
    public PrefVal<bool> boolean(string key, bool defaultValue) =>
      new PrefVal<bool>(PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0, v => PlayerPrefs.SetInt(key, v ? 1 : 0));

    public PrefVal<int> integer(string key, int defaultValue) =>
      new PrefVal<int>(PlayerPrefs.GetInt(key, defaultValue), v => PlayerPrefs.SetInt(key, v));

    public PrefVal<uint> uinteger(string key, uint defaultValue) =>
      new PrefVal<uint>(unchecked((uint) PlayerPrefs.GetInt(key, unchecked((int) defaultValue))), v => PlayerPrefs.SetInt(key, unchecked((int) v)));

    public PrefVal<string> str(string key, string defaultValue = "") =>
      new PrefVal<string>(PlayerPrefs.GetString(key, defaultValue), v => PlayerPrefs.SetString(key, v));

    public PrefVal<DateTime> dateTime(string key, DateTime defaultValue) =>
      new PrefVal<DateTime>(
        PlayerPrefs.HasKey(key) ? new DateTime(long.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture)) : defaultValue,
        v => PlayerPrefs.SetString(key, v.Ticks.ToString(CultureInfo.InvariantCulture))
      );
  }
}
