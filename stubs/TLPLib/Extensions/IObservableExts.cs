// Replacement of the library's subscription of an observable for the lifetime of a game object.
using System;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Extensions {
  public static class IObservableExts {
    /// <summary>Subscribes until the game object is destroyed.</summary>
    public static ISubscription subscribe<A>(this Reactive.IObservable<A> observable, GameObject gameObject, Action<A> act) =>
      observable.subscribe(gameObject.asDisposableTracker(), act);
  }
}
