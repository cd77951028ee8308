// Replacement of the library's tracker tied to a game object: what it tracks is disposed when the object is
// destroyed.
using System;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;

namespace com.beltelor.TLPLib.Components.dispose {
  public class GameObjectDisposableTracker : MonoBehaviour, IDisposableTracker {
    readonly DisposableTracker tracker = new DisposableTracker();

    public void track(IDisposable disposable) {
      if (this) tracker.track(disposable);
      else disposable.Dispose();
    }

    public void OnDestroy() => tracker.Dispose();
    public void Dispose() => tracker.Dispose();
  }

  public static class GameObjectDisposableTrackerOps {
    public static IDisposableTracker asDisposableTracker(this GameObject go) =>
      go.EnsureComponent<GameObjectDisposableTracker>();
  }
}
