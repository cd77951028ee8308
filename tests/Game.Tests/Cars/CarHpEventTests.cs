/*
 * Feeds HP values and a revive straight into the car's HP effects and counts, through counting
 * events, which effects fire and when. The delayed relay forwards each value to the loss, gain and
 * exact-HP effects given to it. Time moves only through seconds, so the asserts between steps pin
 * the delay.
 */
using Assets.Code.Cars.events;
using Assets.MiniScripts.PlayerCarEffects;
using Assets.modules.code_events.Events;
using Code.Cars.events;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cars {
  public class CarHpEventTests : EngineTest {
    /// <summary>
    /// Fields are set while the child is inactive, so Awake and OnEnable see them once
    /// SetActive(true) runs.
    /// </summary>
    static T effect<T>(GameObject car, params (string field, object value)[] fields) where T : Component {
      var go = inactive(typeof(T).Name);
      go.transform.SetParent(car.transform);
      var c = add<T>(go, fields);
      go.SetActive(true);
      return c;
    }

    static CountingEvent counter(GameObject car) => car.AddComponent<CountingEvent>();

    // Job 37: the car's HP changes reach its effects after their delay; reviving runs the revive events
    [Fact]
    public void hpChangesAndReviveReachTheCarsEffects() {
      var car = new GameObject("car");
      CountingEvent lost = counter(car), gained = counter(car), revived = counter(car);
      var lastHp = new int[1];
      var delayed = effect<CarEventOnHpChangeDelayed>(car, ("delaySeconds", 0.5f), ("events", new CarEventOnHpChange[] {
        effect<CarEventOnHpLoss>(car, ("events", new CodeEvent[] { lost })),
        effect<CarEventOnHpGain>(car, ("events", new CodeEvent[] { gained })),
        effect<DoUnityEventOnHp>(car, ("onHp", 1), ("evt", counting(lastHp)))
      }));
      var reviveEvents = effect<EventOnCarRevive>(car, ("onRevived", new CodeEvent[] { revived }));
      // Inactive on purpose: the revive loop passes true to GetComponentsInChildren, so this
      // handler is still called.
      reviveEvents.gameObject.SetActive(false);

      // as CarEvents passes on the car's health
      foreach (var hp in new uint[] { 3, 2, 3 }) delayed.onHpChanged(hp);
      // With a 0.5 s delay nothing arrives by 0.4 s; by 0.6 s, 3 to 2 counts one loss and 2 to 3
      // one gain.
      seconds(0.4f);
      Assert.Equal((0, 0), (lost.calls, gained.calls));
      seconds(0.2f);
      Assert.Equal((1, 1, 0), (lost.calls, gained.calls, lastHp[0]));
      // 3 to 1 is a second loss and also matches onHp 1.
      delayed.onHpChanged(1);
      seconds(0.6f);
      Assert.Equal((2, 1, 1), (lost.calls, gained.calls, lastHp[0]));

      // as the play screen revives the car
      foreach (var c in car.GetComponentsInChildren<IOnCarRevive>(true)) c.onRevive();
      Assert.Equal(1, revived.calls);
    }

    [Fact]
    public void hpEffectsSkipTheirExcludedHpsOnce() {
      var car = new GameObject("car");
      CountingEvent lost = counter(car), gained = counter(car);
      var loss = effect<CarEventOnHpLoss>(car, ("events", new CodeEvent[] { lost }), ("notOnHp", new[] { 0, 1 }));
      var gain = effect<CarEventOnHpGain>(car, ("events", new CodeEvent[] { gained }), ("notOnHp", new[] { 4 }));
      // Each effect skips changes that land on an excluded HP: losses to 2 and 3 count, losses to
      // 1 and 0 don't; of the gains, 0 to 4 is skipped and 3 to 5 counts.
      foreach (var hp in new uint[] { 3, 2, 1, 0, 4, 3, 5 }) {
        loss.onHpChanged(hp);
        gain.onHpChanged(hp);
      }
      Assert.Equal((2, 1), (lost.calls, gained.calls));
    }

    [Fact]
    public void delayedHpEventsArriveWhileTheGameIsPaused() {
      var car = new GameObject("car");
      var lastHp = new int[1];
      var delayed = effect<CarEventOnHpChangeDelayed>(car, ("delaySeconds", 0.5f), ("events", new CarEventOnHpChange[] {
        effect<DoUnityEventOnHp>(car, ("onHp", 0), ("evt", counting(lastHp)))
      }));
      // With timeScale 0 scaled time stands still, so the event arriving after 0.6 s shows the
      // delay runs on unscaled time.
      Time.timeScale = 0;
      delayed.onHpChanged(0);
      seconds(0.6f);
      Assert.Equal(1, lastHp[0]);
    }
  }
}
