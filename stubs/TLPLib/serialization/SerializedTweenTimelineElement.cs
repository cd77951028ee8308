// Replacement of the library's fun_tween serialized timeline element: a script set up in the editor that makes one
// element of a FunTweenManager's timeline.
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween.serialization {
  public abstract class SerializedTweenTimelineElement : MonoBehaviour {
    public abstract TweenTimelineElement toTimelineElement();
  }
}
