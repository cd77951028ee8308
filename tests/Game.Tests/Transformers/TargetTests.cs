/*
 * Checks Target and TargetAreaCollider without physics. Trigger contacts are sent by hand with
 * SendMessage to the area's Rigidbody2D object. The area's results come only from closestTarget.
 * The tests show which entered colliders count: only tagged, enabled and living ones that are
 * inside. Disposing the tracker stops further tracking. Target's hit points are checked against
 * its onHit and onDestroy events.
 */
using Assets.Code.Transformers;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using Xunit;

namespace Game.Tests.Transformers {
  public class TargetTests : EngineTest {
    /// <summary>
    /// The collider gets the tag and is placed on the x axis, so distances in the tests are simply
    /// differences of x.
    /// </summary>
    static (Collider2D, Target) target(string name, float x, string tag = "Enemy") {
      var c = collider(name, tag: tag);
      c.transform.position = new Vector3(x, 0, 0);
      return (c, c.gameObject.AddComponent<Target>());
    }

    [Fact]
    public void targetAreaGivesTheClosestTargetInside() {
      var area = new GameObject("seeker area").AddComponent<Rigidbody2D>();
      var targets = new TargetAreaCollider<Target>(new DisposableTracker(), area, "Enemy");
      var (nearCollider, nearTarget) = target("near", 1);
      var (farCollider, farTarget) = target("far", 5);
      // The far target enters first, so the result cannot come from entry order. From the origin
      // the distances are 1 and 5; from x = 6 they are 5 and 1.
      area.SendMessage("OnTriggerEnter2D", farCollider);
      area.SendMessage("OnTriggerEnter2D", nearCollider);
      Assert.Equal(F.some(nearTarget), targets.closestTarget(Vector3.zero));
      Assert.Equal(F.some(farTarget), targets.closestTarget(new Vector3(6, 0, 0)));
    }

    [Fact]
    public void targetAreaTracksOnlyTaggedLiveTargetsWhileInside() {
      var area = new GameObject("seeker area").AddComponent<Rigidbody2D>();
      var tracker = new DisposableTracker();
      var targets = new TargetAreaCollider<Target>(tracker, area, "Enemy");
      var (a, _) = target("a", 1);
      var (b, _) = target("b", 2);
      var (c, _) = target("c", 3);
      // One collider lacks the tag, the other has the tag but no Target, so neither counts.
      area.SendMessage("OnTriggerEnter2D", target("friend", 0, "Untagged").Item1);
      area.SendMessage("OnTriggerEnter2D", collider("rock", tag: "Enemy"));
      Assert.Equal(Option<Target>.None, targets.closestTarget(Vector3.zero));

      foreach (var t in new[] { a, b, c }) area.SendMessage("OnTriggerEnter2D", t);
      area.SendMessage("OnTriggerExit2D", a);
      b.enabled = false;
      // a has left and b's collider is disabled, so c wins even though it is farthest.
      Assert.Equal("c", targets.closestTarget(Vector3.zero).get.name);
      Object.Destroy(c.gameObject);
      // Destroy takes effect only after a frame, so one frame runs before checking.
      frames(1);
      Assert.Equal(Option<Target>.None, targets.closestTarget(Vector3.zero));

      // After disposal, new entries are ignored.
      tracker.Dispose();
      area.SendMessage("OnTriggerEnter2D", a);
      Assert.Equal(Option<Target>.None, targets.closestTarget(Vector3.zero));
    }

    [Fact]
    public void targetIsDestroyedOnceItsHitPointsAreUsedUp() {
      var go = inactive("crate");
      GameObject eventsGo = new GameObject("events");
      CountingEvent hits = eventsGo.AddComponent<CountingEvent>(), destroys = eventsGo.AddComponent<CountingEvent>();
      var crate = add<Target>(go, ("hitPoints", 3), ("onHit", new CodeEvent[] { hits }), ("onDestroy", new CodeEvent[] { destroys }));
      go.SetActive(true);
      // After the third hit onDestroy fires once. Later hits still raise onHit until
      // callOnHitEvenIfDead is cleared.
      frames(1);
      crate.hit();
      crate.hit(1.5f);
      Assert.Equal((2, 0), (hits.calls, destroys.calls));
      crate.hit(.5f);
      Assert.Equal((3, 1), (hits.calls, destroys.calls));
      crate.hit();
      Assert.Equal((4, 1), (hits.calls, destroys.calls));

      set(crate, "callOnHitEvenIfDead", false);
      crate.hit();
      Assert.Equal((4, 1), (hits.calls, destroys.calls));
    }
  }
}
