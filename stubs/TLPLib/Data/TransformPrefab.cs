// Replacement of the library's TransformPrefab: an asset naming a prefab by its transform.
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  public class TransformPrefab : TagPrefab<Transform> { }
}
