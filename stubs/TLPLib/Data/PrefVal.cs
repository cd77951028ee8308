// Replacement of the library's PrefVal: a reactive value kept in PlayerPrefs under a key, read once and written
// through on every change.
using System;
using System.Collections.Immutable;
using System.Globalization;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public sealed class PrefVal<A> : IRxRef<A>, Ref<A> {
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
    /// <summary>Writes the prefs to disk now (they are written at exit anyway).</summary>
    public void save() => PlayerPrefs.Save();
    public override string ToString() => $"PrefVal({value})";
  }

  public static class PrefVal {
    /// <summary>Values kept in the engine's PlayerPrefs.</summary>
    public static readonly PrefValStorage player = new PrefValStorage();
  }

  public sealed class PrefValStorage {
    public PrefVal<bool> boolean(string key, bool defaultValue = false) =>
      new PrefVal<bool>(PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0, v => PlayerPrefs.SetInt(key, v ? 1 : 0));

    public PrefVal<int> integer(string key, int defaultValue = 0) =>
      new PrefVal<int>(PlayerPrefs.GetInt(key, defaultValue), v => PlayerPrefs.SetInt(key, v));

    public PrefVal<uint> uinteger(string key, uint defaultValue = 0) =>
      new PrefVal<uint>(unchecked((uint) PlayerPrefs.GetInt(key, unchecked((int) defaultValue))), v => PlayerPrefs.SetInt(key, unchecked((int) v)));

    public PrefVal<string> str(string key, string defaultValue = "") =>
      new PrefVal<string>(PlayerPrefs.GetString(key, defaultValue), v => PlayerPrefs.SetString(key, v));

    public PrefVal<float> flt(string key, float defaultValue = 0) =>
      new PrefVal<float>(PlayerPrefs.GetFloat(key, defaultValue), v => PlayerPrefs.SetFloat(key, v));

    public PrefVal<Duration> duration(string key, Duration defaultValue) =>
      new PrefVal<Duration>(new Duration(PlayerPrefs.GetInt(key, defaultValue.millis)), v => PlayerPrefs.SetInt(key, v.millis));

    /// <summary>A value kept as the base64 text of its serialized bytes. Unreadable saved text gives the default.</summary>
    public PrefVal<A> custom<A>(string key, A defaultValue, ISerializedRW<A> rw) =>
      new PrefVal<A>(read(key, rw).getOrElse(defaultValue), v => PlayerPrefs.SetString(key, Convert.ToBase64String(rw.serialize(v))));

    public PrefVal<Option<A>> opt<A>(string key, Option<A> defaultValue, ISerializedRW<A> rw) =>
      custom(key, defaultValue, SerializedRW.opt(rw));

    public PrefVal<ImmutableHashSet<A>> hashSet<A>(string key, ISerializedRW<A> rw) =>
      custom(key, ImmutableHashSet<A>.Empty, SerializedRW.immutableHashSet(rw));

    static Option<A> read<A>(string key, ISerializedRW<A> rw) {
      if (!PlayerPrefs.HasKey(key)) return Option<A>.None;
      var text = PlayerPrefs.GetString(key);
      try {
        var bytes = Convert.FromBase64String(text);
        foreach (var info in rw.deserialize(bytes, 0))
          if (info.bytesRead == bytes.Length) return F.some(info.value);
      }
      catch (FormatException) { }
      Log.d.warn($"Can't read pref '{key}' from '{text}', using the default value.");
      return Option<A>.None;
    }

    public PrefVal<DateTime> dateTime(string key, DateTime defaultValue) =>
      new PrefVal<DateTime>(
        PlayerPrefs.HasKey(key) ? new DateTime(long.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture)) : defaultValue,
        v => PlayerPrefs.SetString(key, v.Ticks.ToString(CultureInfo.InvariantCulture))
      );
  }
}
