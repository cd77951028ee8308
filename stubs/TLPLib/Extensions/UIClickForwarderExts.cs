// Replacement of the library's uiClick(): the clicks on a UI object, through its UIClickForwarder (added if missing).
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class UIClickForwarderExts {
    public static Reactive.IObservable<Unit> uiClick(this GameObject go) => go.EnsureComponent<UIClickForwarder>().onClick;
    public static Reactive.IObservable<Unit> uiClick(this Component c) => c.gameObject.uiClick();
  }
}
