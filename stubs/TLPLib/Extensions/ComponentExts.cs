// Replacement of the library's extensions on components.
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class ComponentExts {
    /// <summary>The component of this type on the object, or an error naming the object that lacks it.</summary>
    public static Either<ErrorMsg, A> getComponent<A>(this Component component) where A : Object {
      var found = component.GetComponent<A>();
      return found
        ? Either<ErrorMsg, A>.Right(found)
        : Either<ErrorMsg, A>.Left(new ErrorMsg($"{typeof(A).Name} not found on {component}", component));
    }
  }
}
