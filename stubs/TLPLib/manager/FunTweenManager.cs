// Replacement of the library's FunTweenManager: the script that holds a timeline set up in the editor (the serialized
// elements, each from its start time) and the manager that plays it, made when first asked for.
using System;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween.serialization.manager {
  public class FunTweenManager : MonoBehaviour {
    [Serializable]
    public class Element {
      [SerializeField] float _startsAt;
      [SerializeField] SerializedTweenTimelineElement _element;

      public float startsAt => _startsAt;
      public SerializedTweenTimelineElement element => _element;
    }

    [SerializeField] Element[] _elements = F.emptyArray<Element>();
    [SerializeField] TweenManager.Loop _looping = TweenManager.Loop.single;

    TweenManager _manager;

    public TweenManager manager {
      get {
        if (_manager == null) {
          var builder = TweenTimeline.Builder.create();
          foreach (var e in _elements) builder.insert(e.startsAt, e.element.toTimelineElement());
          _manager = builder.build().managed(_looping);
        }
        return _manager;
      }
    }
  }
}
