// Stand-in for AdvancedInspector's UDictionary: a dictionary the editor can fill in (subclassed per key and value
// types for Unity's serializer). Here it is a plain dictionary.
using System.Collections.Generic;

namespace AdvancedInspector {
  /// <summary>
  /// Unity saves no Dictionary, unlike AdvancedInspector's UDictionary, so entries set in the
  /// editor are lost.
  /// </summary>
  public class UDictionary<K, V> : Dictionary<K, V> { }
}
