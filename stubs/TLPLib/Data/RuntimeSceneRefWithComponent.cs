// Replacement of the library's RuntimeSceneRefWithComponent: a scene reference that names the component the scene's
// root carries (the scene's binding).
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.Data {
  [Serializable]
  public class RuntimeSceneRefWithComponent<A> : RuntimeSceneRef where A : Component { }
}
