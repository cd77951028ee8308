// Replacement of the library's OnObjectValidate: an object that checks its own setup and reports the errors
// (the editor's validator calls it; nothing does at run time).
using System.Collections.Generic;
using com.beltelor.TLPLib.Functional;

namespace com.beltelor.TLPLib.Utilities {
  public interface OnObjectValidate {
    IEnumerable<ErrorMsg> onObjectValidate(UnityEngine.Object containingComponent);
  }
}
