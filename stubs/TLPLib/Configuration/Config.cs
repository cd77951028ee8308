// Replacement of the library's Config: a config tree parsed from JSON text (objects, arrays, strings, numbers,
// booleans, null), and the parsers that read its values. A parser gets the path of a value and the value (null when
// missing) and answers the parsed value or an error that names the path.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Configuration {
  public sealed class Config : IConfig {
    public delegate Either<ErrorMsg, A> Parser<in From, A>(string path, From value);

    public string scope { get; }
    readonly IReadOnlyDictionary<string, object> values;

    public Config(string scope, IReadOnlyDictionary<string, object> values) {
      this.scope = scope;
      this.values = values;
    }

    public static Either<ErrorMsg, IConfig> parseJson(string json) {
      try {
        using (var doc = JsonDocument.Parse(json)) return configParser("", toTree(doc.RootElement));
      }
      catch (JsonException e) {
        return Either<ErrorMsg, IConfig>.Left(new ErrorMsg($"Can't parse config JSON: {e.Message}"));
      }
    }

    static object toTree(JsonElement e) {
      switch (e.ValueKind) {
        case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => toTree(p.Value));
        case JsonValueKind.Array: return e.EnumerateArray().Select(toTree).ToList();
        case JsonValueKind.String: return e.GetString();
        case JsonValueKind.Number: return e.GetDouble();
        case JsonValueKind.True: return true;
        case JsonValueKind.False: return false;
        default: return null;
      }
    }

    public A get<A>(string key, Parser<object, A> parser) {
      object value = values;
      var path = scope;
      foreach (var part in key.Split('.')) {
        if (!(value is IReadOnlyDictionary<string, object> dict)) throw new ConfigFetchException(expected(path, "a config", value));
        path = childPath(path, part);
        value = dict.TryGetValue(part, out var v) ? v : null;
      }
      var result = parser(path, value);
      return result.isLeft ? throw new ConfigFetchException(result.__unsafeGetLeft) : result.__unsafeGetRight;
    }

    public override string ToString() => $"{nameof(Config)}({(scope == "" ? "root" : scope)})";

    #region parsers

    public static readonly Parser<object, IConfig> configParser = (path, v) =>
      v is IReadOnlyDictionary<string, object> dict
        ? Either<ErrorMsg, IConfig>.Right(new Config(path, dict))
        : Either<ErrorMsg, IConfig>.Left(expected(path, "a config", v));

    public static readonly Parser<object, string> stringParser = (path, v) =>
      v is string s ? Either<ErrorMsg, string>.Right(s) : Either<ErrorMsg, string>.Left(expected(path, "a string", v));

    public static readonly Parser<object, bool> boolParser = (path, v) =>
      v is bool b ? Either<ErrorMsg, bool>.Right(b) : Either<ErrorMsg, bool>.Left(expected(path, "a boolean", v));

    public static readonly Parser<object, double> numberParser = (path, v) =>
      v is double d ? Either<ErrorMsg, double>.Right(d) : Either<ErrorMsg, double>.Left(expected(path, "a number", v));

    public static readonly Parser<object, float> floatParser = numberParser.map(d => (float) d);

    public static readonly Parser<object, int> intParser = wholeNumber(int.MinValue, int.MaxValue, "an int").map(d => (int) d);

    public static readonly Parser<object, uint> uintParser = wholeNumber(0, uint.MaxValue, "a uint").map(d => (uint) d);

    static Parser<object, double> wholeNumber(double min, double max, string what) => (path, v) =>
      v is double d && d == Math.Floor(d) && d >= min && d <= max
        ? Either<ErrorMsg, double>.Right(d)
        : Either<ErrorMsg, double>.Left(expected(path, what, v));

    public static Parser<A, A> idParser<A>() => (path, a) => Either<ErrorMsg, A>.Right(a);

    /// <summary>None when there is no value, else what the parser reads.</summary>
    public static Parser<object, Option<A>> opt<A>(Parser<object, A> parser) => (path, v) =>
      v == null ? Either<ErrorMsg, Option<A>>.Right(Option<A>.None) : parser(path, v).mapRight(F.some);

    public static Parser<object, List<A>> listParser<A>(Parser<object, A> parser) => (path, v) => {
      if (!(v is List<object> list)) return Either<ErrorMsg, List<A>>.Left(expected(path, "a list", v));
      var result = new List<A>();
      for (var idx = 0; idx < list.Count; idx++) {
        var parsed = parser($"{path}[{idx}]", list[idx]);
        if (parsed.isLeft) return Either<ErrorMsg, List<A>>.Left(parsed.__unsafeGetLeft);
        result.Add(parsed.__unsafeGetRight);
      }
      return Either<ErrorMsg, List<A>>.Right(result);
    };

    /// <summary>A config whose keys are read by <paramref name="keyParser"/> and values by <paramref name="valueParser"/>.</summary>
    public static Parser<object, Dictionary<K, V>> dictParser<K, V>(
      Parser<object, K> keyParser, Parser<object, V> valueParser
    ) => (path, v) => {
      if (!(v is IReadOnlyDictionary<string, object> dict))
        return Either<ErrorMsg, Dictionary<K, V>>.Left(expected(path, "a config", v));
      var result = new Dictionary<K, V>();
      foreach (var kv in dict) {
        var valuePath = childPath(path, kv.Key);
        var key = keyParser(valuePath, kv.Key);
        if (key.isLeft) return Either<ErrorMsg, Dictionary<K, V>>.Left(key.__unsafeGetLeft);
        var value = valueParser(valuePath, kv.Value);
        if (value.isLeft) return Either<ErrorMsg, Dictionary<K, V>>.Left(value.__unsafeGetLeft);
        result[key.__unsafeGetRight] = value.__unsafeGetRight;
      }
      return Either<ErrorMsg, Dictionary<K, V>>.Right(result);
    };

    #endregion

    static string childPath(string path, string key) => path == "" ? key : $"{path}.{key}";

    static ErrorMsg expected(string path, string what, object got) =>
      new ErrorMsg(got == null ? $"{path}: expected {what}, but there is no value" : $"{path}: expected {what}, got {show(got)}");

    public static string show(object value) {
      switch (value) {
        case null: return "null";
        case string s: return $"'{s}'";
        case bool b: return b ? "true" : "false";
        case double d: return d.ToString(CultureInfo.InvariantCulture);
        case IReadOnlyDictionary<string, object> _: return "a config";
        case List<object> _: return "a list";
        default: return value.ToString();
      }
    }
  }
}
