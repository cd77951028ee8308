// Replacement of the library's extensions on components: components looked up as options.
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class ComponentExts {
    /// <summary>The component of this type on the same object, None when it has none.</summary>
    public static Option<A> GetComponentOption<A>(this Component c) where A : Object => F.opt(c.GetComponent<A>()).filter(a => a);

    /// <summary>The first component of this type on the object or under it (active ones), None when there is none.</summary>
    public static Option<A> GetComponentInChildrenOption<A>(this Component c) where A : Object =>
      F.opt(c.GetComponentInChildren<A>()).filter(a => a);
  }
}
