// Replacement of the library's subscription of an observable for the lifetime of a game object. The game's files
// call it with or without any of the library's usings (MusicToggle has none that could hold it), so it sits in the
// global namespace.
using System;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.dispose;
using UnityEngine;

public static class IObservableExts {
  /// <summary>Subscribes until the game object is destroyed.</summary>
  public static ISubscription subscribe<A>(this com.beltelor.TLPLib.Reactive.IObservable<A> observable, GameObject gameObject, Action<A> act) =>
    observable.subscribe(gameObject.asDisposableTracker(), act);
}
