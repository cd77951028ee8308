/*
 * Runs its nested events only when the level's player advantage passes a configured comparison. A
 * future/promise pair created in the constructor holds a getter for the advantage. Awake completes
 * that promise once the play screen has initialized. Every onEvent call waits on the future, so
 * events raised before initialization are evaluated only after it. The getter is built by ap from
 * the level's advantage value and an optional override. As declared here, the override is lazily
 * created empty, so the level's value is what gets compared.
 */
using System;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.TLPLib.Compare;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Components.dispose;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventFilter : CodeEvent, IInspectorRunning {
    [SerializeField] Operator _operator;
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [SerializeField, FormerlySerializedAs("_compareAgainst")] uint _numberToCompareAgainstPlayerAdvantage;
    [SerializeField, JetBrains.Annotations.NotNull, CreateDerived]
    CodeEvent[] _events = empty;

    /// <summary>
    /// This is completed at most by the Awake callback, and every onEvent subscribes to it.
    /// </summary>
    readonly Future<GetCounts> countsFuture;
    readonly Promise<GetCounts> countsPromise;
    delegate uint GetCount();

    public void OnHeaderGUI() { }
    public void OnFooterGUI() { }

    /// <summary>
    /// This is lazily built as none, so in the code shown the override getter never supplies a
    /// value.
    /// </summary>
    static readonly LazyVal<Option<PrefVal<Option<uint>>>> playerAdvantageDO =
      F.lazy(() => F.none<PrefVal<Option<uint>>>());

    /// <summary>
    /// This returns a getter that prefers the override on each call and falls back to the current
    /// normal value. For example, if dev returns none it yields normal.value, and if dev returns
    /// Some(3) it yields 3.
    /// </summary>
    static GetCount
      ap(Val<uint> normal, Fn<Option<uint>> dev) =>
        () => dev().getOrElse(normal.value);

    struct GetCounts : IEquatable<GetCounts> {
      public readonly GetCount playerAdvantage;
      public GetCounts(GetCount playerAdvantage) {
        this.playerAdvantage = playerAdvantage;
      }

      public override string ToString() => $"GetCounts(playerAdvantage: {playerAdvantage})";

      public override int GetHashCode() {
        var hash = 0;
        // Starting from 0, (0 * 397) ^ h equals h, so the hash is just the delegate's hash, or 0
        // when it is null.
        hash = (hash * 397) ^ (playerAdvantage == null ? 0 : playerAdvantage.GetHashCode());
        return hash;
      }

      public bool Equals(GetCounts other) => playerAdvantage.Equals(other.playerAdvantage);

      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is GetCounts && Equals((GetCounts) obj);
      }

      public static bool operator ==(GetCounts left, GetCounts right) => left.Equals(right);
      public static bool operator !=(GetCounts left, GetCounts right) => !left.Equals(right);
    }

    /// <summary>
    /// The future and the promise are paired here, so completing countsPromise is what releases
    /// every waiting onEvent callback.
    /// </summary>
    CodeEventFilter() {
      countsFuture = Future<GetCounts>.async(out countsPromise);
    }

    public void Awake() {
      PlayScreen.onPlayScreenInitialized(playScreen => {
        var advantage =
          ap(
            playScreen.levelParams.playerAdvantage.map(
              advantage => advantage.value, val => new LevelDifficulty.PlayerAdvantage(val)),
            () => playerAdvantageDO.strict.fold(
              F.none_, a => a.value
            )
          );

        countsPromise.complete(new GetCounts(advantage));
      });
    }

    public override void onEvent() {
      // The cancellable callback is tracked on this game object's disposable tracker, so it is
      // tied to the object's lifetime.
      gameObject.asDisposableTracker().track(
        countsFuture.onCompleteCancellable(_counts => {
          // The advantage is read fresh when the callback runs. If the chosen operator holds
          // between it and the configured number, all nested events fire.
          if (OperatorUtils.compare(_operator, _counts.playerAdvantage(), _numberToCompareAgainstPlayerAdvantage))
            _events.invoke();
        })
      );
    }
  }
}
