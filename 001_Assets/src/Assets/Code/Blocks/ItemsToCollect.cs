/*
 * Wraps each collectable's destroy forwarder, with its onEvent future, into a record, combines
 * those futures into one that completes after all of them have, and then fires the completion
 * events. Both lists are built lazily; Awake forces them and subscribes, and OnDestroy cancels the
 * subscription.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components.Forwarders;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.unity_serialization;
using System.Linq;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [Serializable] public class UnityOptionItemsToCollect : UnityOption<ItemsToCollect> { }

  public class ItemsToCollect : MonoBehaviour, IMB_Awake, IMB_OnDestroy {
    [SerializeField, NotNull, NonEmpty]
    OnDestroyForwarder[] _collectables;
    
    [HideInInspector] public readonly LazyVal<CollectableGameObject[]> collectables;
    [HideInInspector] public readonly LazyVal<Future<Unit[]>> allItemsCollected;

    [SerializeField, CreateDerived, NotNull]
    CodeEvent[] _onComplete = F.emptyArray <CodeEvent>();

    /// <summary>
    /// The lazy values are built here because they read the instance field _collectables, which a
    /// field initializer cannot reference.
    /// </summary>
    ItemsToCollect() {
      collectables = F.lazy(() => _collectables
        .map(odf => new CollectableGameObject(odf.gameObject, odf.onEvent))
      );
      allItemsCollected = collectables.lazyMap(list =>
        Future.sequence(list.Select(go => go.collected))
      );
    }

    /// <summary>
    /// Starts as an empty disposable so OnDestroy can dispose it even if Awake never ran.
    /// </summary>
    IDisposable sub = F.emptyDisposable;
    public void Awake() {
      sub = allItemsCollected.strict.onCompleteCancellable(_ => _onComplete.invoke());
    }

    public void OnDestroy() => sub.Dispose();

    public struct CollectableGameObject {
      readonly GameObject go;
      public readonly Future<Unit> collected;

      Option<GameObject> _goOpt;

      public Option<GameObject> goOpt {
        get { 
          // Unity's bool check on a destroyed object is false, so goOpt reports None after
          // destruction even though go still holds the reference.
          if(!go) _goOpt = Option<GameObject>.None;
          return _goOpt;
        }
      }

      public CollectableGameObject(GameObject go, Future<Unit> collected) {
        this.go = go;
        this.collected = collected;
        _goOpt = F.opt(go);
      }
    }
  }
}
