// Replacement of the library's FunTweenManager: the script that holds a tween set up in the editor. Only the type
// is here so far; what it plays comes with its first caller that plays it.
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween.serialization.manager {
  public class FunTweenManager : MonoBehaviour { }
}
