/*
 * Runs CoinTransferAnimation.spawnNewCoins for five coins from a pool and follows their timing,
 * positions, arrival count and sounds. The pool's factory records every coin it makes, so a second
 * transfer can show the coins are reused rather than made anew.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Screens.Coins;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Pools;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Currency {
  public class CoinTransferTests : EngineTest {
    [Fact]
    public void coinsScatterFromTheSourceThenFlyIntoTheTargetOneAfterAnother() {
      var made = new List<GameObject>();
      var pool = GameObjectPool.a(GameObjectPool.Init<GameObject>.withReparenting("Coins", () => {
        var coin = new GameObject("coin");
        made.Add(coin);
        return coin;
      }));
      var from = new GameObject("from").transform;
      from.position = new Vector3(100, 0, 0);
      var to = new GameObject("to").transform;
      to.position = new Vector3(0, 500, 0);
      var audio = new Audio();
      set(audio, "_clip", AudioClip.Create("coin", 4410, 1, 44100, false));

      IObservable<Unit> transfer() =>
        CoinTransferAnimation.spawnNewCoins(5, 2.5f.seconds(), F.some(audio), from, pool, () => to.position);
      var arrived = 0;
      transfer().subscribe(NoOpDisposableTracker.instance, _ => arrived++);

      seconds(0.3f);
      // Coins are spawned over time: only two exist by 0.3 s, each parented to the source.
      Assert.Equal(2, made.Count);
      Assert.All(made, coin => Assert.Same(from, coin.transform.parent));
      seconds(0.22f);
      Assert.InRange(made[0].transform.localPosition.magnitude, 150, 225);
      seconds(0.94f);
      Assert.Equal(0, arrived);
      // The first coin arrives between 1.46 s and 1.52 s and goes back to the pool inactive; its
      // local position (-100, 500, 0) is the target (0, 500, 0) seen from the source at (100, 0,
      // 0).
      seconds(0.06f);
      Assert.Equal(1, arrived);
      Assert.False(made[0].activeSelf);
      near(new Vector3(-100, 500, 0), made[0].transform.localPosition);
      seconds(0.8f);
      Assert.Equal(5, arrived);
      Assert.Equal(5, PlayedSounds.all.Count(s => s.clip.name == "coin"));

      transfer().subscribe(NoOpDisposableTracker.instance, _ => arrived++);
      seconds(2.4f);
      Assert.Equal(10, arrived);
      // The second run of five needs no new coins.
      Assert.Equal(5, made.Count);
      Assert.All(made, coin => Assert.False(coin.activeSelf));
    }
  }
}
