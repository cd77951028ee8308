// Replacement of the library's extensions on components: components looked up as options, or with an error.
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class ComponentExts {
    /// <summary>The transform as the RectTransform a UI object has.</summary>
    public static RectTransform asRectTransform(this Transform transform) => (RectTransform) transform;

    /// <summary>The component of this type on the same object, None when it has none.</summary>
    public static Option<A> GetComponentOption<A>(this Component c) where A : Object => F.opt(c.GetComponent<A>()).filter(a => a);

    /// <summary>The first component of this type on the object or under it (active ones), None when there is none.</summary>
    public static Option<A> GetComponentInChildrenOption<A>(this Component c) where A : Object =>
      F.opt(c.GetComponentInChildren<A>()).filter(a => a);

    /// <summary>The component of this type on the object, or an error naming the object that lacks it.</summary>
    public static Either<ErrorMsg, A> getComponent<A>(this Component component) where A : Object {
      var found = component.GetComponent<A>();
      return found
        ? Either<ErrorMsg, A>.Right(found)
        : Either<ErrorMsg, A>.Left(new ErrorMsg($"{typeof(A).Name} not found on {component}", component));
    }
  }
}
