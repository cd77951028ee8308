/*
 * Spawns pooled coin objects one after another, flings each to a random point around the parent,
 * then flies it to a target position, and reports every finished coin on the returned stream. One
 * duration sets all the timing: the scatter takes a fifth of it, the flight two fifths, and spawn
 * start times are spread over the flight time.
 */
using System;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Code.Screens.Coins {
  public static class CoinTransferAnimation {
    /**
     * Spawns <code>amount</code> coins in the specified transform, scatters them and then moves them to the target.
     * 
     * Returns an event stream fired each time a spawned coin has finished its animation.
     **/
    public static Observable<Unit> spawnNewCoins(
      int amount, Duration duration, Option<Audio> audioOpt, Transform parent, GameObjectPool<GameObject> pool, Fn<Vector3> target
    ) {
      var animationState = new Subject<Unit>();
      // With a 2 second duration, the scatter takes 0.4 s and the flight 0.8 s.
      float scatterTime = 0.5f * duration.seconds / 2.5f;
      float moveToTargetTime = duration.seconds / 2.5f;
      
      for (int i = 0; i < amount; ++i) {
        // Coin i starts at i/amount of the flight time, so for 15 coins over 0.8 s the last starts
        // at about 0.75 s and lands near 1.95 s, within the duration.
        ASync.WithDelay(i / (float) amount * moveToTargetTime, () => {
          var newCoin = pool.borrow();
          newCoin.transform.SetParent(parent, false);
          newCoin.transform.localPosition = Vector3.zero;

          var angle = Random.value * 360;
          var radius = 150 + Random.value * 75;
          
          DOTween.Sequence()
            .Append(
              newCoin.transform.DOLocalMove(
                new Vector3( Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f), scatterTime
              )
            )
            .Append(
              newCoin.transform.DOMove(target(), moveToTargetTime).SetEase(Ease.InQuad)
            )
            .OnComplete(() => {
              if (audioOpt.isSome) AudioPlayer.play(audioOpt.get);
              pool.release(newCoin);
              animationState.push(F.unit);
            });
        }, null);
      }
      return animationState;
    }
  }
}
