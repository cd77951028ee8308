// Replacement of the library's IConfig: a node of a parsed config tree whose values are read by key.
namespace com.beltelor.TLPLib.Configuration {
  public interface IConfig {
    /// <summary>Path of this node from the root, keys joined with dots ("" for the root).</summary>
    string scope { get; }

    /// <summary>
    /// Value at <paramref name="key"/> (dots go into nested configs) read by the parser; a missing key reaches the parser
    /// as null. Throws <see cref="ConfigFetchException"/> with the parser's error.
    /// </summary>
    A get<A>(string key, Config.Parser<object, A> parser);
  }
}
