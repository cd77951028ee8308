// Replacement of the library's GameObjectPool: objects made once and lent out again. A returned object waits in the
// pool (inactive when disableWhenNotInUse; under the pool's own holder object when made withReparenting).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.beltelor.TLPLib.Pools {
  public static class GameObjectPool {
    public sealed class Init<A> {
      internal readonly string name;
      internal readonly Func<A> create;
      internal readonly Action<A> beforeBorrowFromPool, beforeReturnToPool;
      internal readonly bool disableWhenNotInUse, reparent;
      internal readonly Transform parent;

      Init(string name, Func<A> create, Action<A> beforeBorrowFromPool, Action<A> beforeReturnToPool,
        bool disableWhenNotInUse, bool reparent, Transform parent) {
        this.name = name;
        this.create = create;
        this.beforeBorrowFromPool = beforeBorrowFromPool;
        this.beforeReturnToPool = beforeReturnToPool;
        this.disableWhenNotInUse = disableWhenNotInUse;
        this.reparent = reparent;
        this.parent = parent;
      }

      /// <summary>Returned objects go under a holder object named <paramref name="name"/> (itself under
      /// <paramref name="parent"/> if given).</summary>
      public static Init<A> withReparenting(
        string name, Func<A> create, Action<A> beforeBorrowFromPool = null, Action<A> beforeReturnToPool = null,
        bool disableWhenNotInUse = true, Transform parent = null
      ) => new Init<A>(name, create, beforeBorrowFromPool, beforeReturnToPool, disableWhenNotInUse, true, parent);

      public static Init<A> noReparenting(
        string name, Func<A> create, Action<A> beforeBorrowFromPool = null, Action<A> beforeReturnToPool = null,
        bool disableWhenNotInUse = true
      ) => new Init<A>(name, create, beforeBorrowFromPool, beforeReturnToPool, disableWhenNotInUse, false, null);
    }

    /// <summary>A pool of game objects or of components (their game objects are pooled).</summary>
    public static GameObjectPool<A> a<A>(Init<A> init) =>
      a(init, obj => obj as GameObject ?? ((Component) (object) obj).gameObject);

    public static GameObjectPool<A> a<A>(Init<A> init, Func<A, GameObject> toGameObject) =>
      new GameObjectPool<A>(init, toGameObject);
  }

  public sealed class GameObjectPool<A> {
    readonly GameObjectPool.Init<A> init;
    readonly Func<A, GameObject> toGameObject;
    readonly Stack<A> free = new Stack<A>();
    Transform holder;

    internal GameObjectPool(GameObjectPool.Init<A> init, Func<A, GameObject> toGameObject) {
      this.init = init;
      this.toGameObject = toGameObject;
    }

    /// <summary>A waiting object, or a new one; an object destroyed while waiting is dropped.</summary>
    public A borrow() {
      var obj = default(A);
      var found = false;
      while (!found && free.Count > 0) {
        obj = free.Pop();
        found = toGameObject(obj) != null;
      }
      if (!found) obj = init.create();
      if (init.disableWhenNotInUse) toGameObject(obj).SetActive(true);
      init.beforeBorrowFromPool?.Invoke(obj);
      return obj;
    }

    public void release(A obj) {
      init.beforeReturnToPool?.Invoke(obj);
      var go = toGameObject(obj);
      if (init.disableWhenNotInUse) go.SetActive(false);
      if (init.reparent) {
        if (holder == null) {
          holder = new GameObject(init.name).transform;
          if (init.parent != null) holder.SetParent(init.parent, false);
        }
        go.transform.SetParent(holder, false);
      }
      free.Push(obj);
    }

    /// <summary>A borrowed object that goes back to the pool when disposed.</summary>
    public Smooth.Dispose.Disposable<A> BorrowDisposable() => new Smooth.Dispose.Disposable<A>(borrow(), release);
  }
}
