// Replacement of the library's IConfigExts: reading values of the usual kinds from a config.
using System.Collections.Generic;
using com.beltelor.TLPLib.Data;

namespace com.beltelor.TLPLib.Configuration {
  public static class IConfigExts {
    public static string getString(this IConfig cfg, string key) => cfg.get(key, Config.stringParser);
    public static bool getBool(this IConfig cfg, string key) => cfg.get(key, Config.boolParser);
    public static int getInt(this IConfig cfg, string key) => cfg.get(key, Config.intParser);
    public static uint getUInt(this IConfig cfg, string key) => cfg.get(key, Config.uintParser);
    public static float getFloat(this IConfig cfg, string key) => cfg.get(key, Config.floatParser);

    public static List<A> getList<A>(this IConfig cfg, string key, Config.Parser<object, A> parser) =>
      cfg.get(key, Config.listParser(parser));

    public static Dictionary<K, V> getDict<K, V>(
      this IConfig cfg, string key, Config.Parser<object, K> keyParser, Config.Parser<object, V> valueParser
    ) => cfg.get(key, Config.dictParser(keyParser, valueParser));

    /// <summary>A range of floats: a config with "from" and "to".</summary>
    public static FRange getFRange(this IConfig cfg, string key) =>
      cfg.get(key, Config.configParser.flatMapTry((_, r) => new FRange(r.getFloat("from"), r.getFloat("to"))));

    /// <summary>A whole-number range: a config with "from" and "to".</summary>
    public static Range getIRange(this IConfig cfg, string key) =>
      cfg.get(key, Config.configParser.flatMapTry((_, r) => new Range(r.getInt("from"), r.getInt("to"))));
  }
}
