/*
 * Fires SeekingProjectileMovement at a Target or along a direction and follows its position, its
 * image's facing and the hit callbacks as time advances; a last test checks ProjectileMovement
 * turning its image along a Rigidbody2D's velocity. target and projectile build their objects
 * inactive, so the fields are in place before the components start.
 */
using Assets.Code.Cars.Projectiles;
using Assets.Code.Transformers;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cars {
  public class ProjectileTests : EngineTest {
    static (Target target, CountingEvent hits) target(Vector3 position) {
      var go = inactive("crate");
      go.transform.position = position;
      var hits = new GameObject("crate events").AddComponent<CountingEvent>();
      var t = add<Target>(go, ("hitPoints", 2), ("onHit", new CodeEvent[] { hits }));
      go.SetActive(true);
      return (t, hits);
    }

    static (SeekingProjectileMovement projectile, Transform image, CountingEvent onHitEvent) projectile() {
      var go = inactive("missile");
      var image = new GameObject("image").transform;
      image.SetParent(go.transform);
      var onHitEvent = new GameObject("missile events").AddComponent<CountingEvent>();
      var p = add<SeekingProjectileMovement>(go, ("projectileImage", image), ("speed", 20), ("selfDestroyDelay", 1f),
        ("onHitCodeEvent", new CodeEvent[] { onHitEvent }));
      go.SetActive(true);
      return (p, image, onHitEvent);
    }

    /// <summary>Fires as the car's seeking projectile binding does: the projectile goes away when it hits.</summary>
    static SeekingProjectileMovement.Init fire(
      SeekingProjectileMovement projectile, Either<Target, Vector3> target, int[] onHit
    ) {
      var init = new SeekingProjectileMovement.Init(projectile, target, Vector3.zero);
      // Counts the hit, disposes the Init and destroys the projectile; the Unity bool check skips
      // the destroy if the object is already gone.
      init.onHit += () => {
        onHit[0]++;
        init.Dispose();
        if (projectile) Object.Destroy(projectile.gameObject);
      };
      return init;
    }

    // Job 35: a seeking projectile flies to its target, facing it, and hits it once
    [Fact]
    public void seekingProjectileReachesItsTargetAndHitsIt() {
      var (crate, crateHits) = target(new Vector3(6, 8, 0));
      var (missile, image, onHitEvent) = projectile();
      var onHit = new int[1];
      fire(missile, Either<Target, Vector3>.Left(crate), onHit);

      // The crate is 10 units away along (0.6, 0.8); at speed 20, 0.2 s covers about 4 of them.
      seconds(0.2f);
      var flown = missile.transform.position;
      near(4, flown.magnitude, 0.5f);
      near(new Vector3(0.6f, 0.8f, 0), flown.normalized);
      near(new Vector3(0.6f, 0.8f, 0), image.right);
      Assert.Equal(0, crateHits.calls);

      // By 0.7 s the 10 units are covered: one hit on the crate, one onHit and one onHitCodeEvent,
      // and the missile is destroyed; a further second adds nothing.
      seconds(0.5f);
      Assert.Equal((1, 1, 1), (crateHits.calls, onHit[0], onHitEvent.calls));
      Assert.True(missile == null);
      seconds(1);
      Assert.Equal((1, 1, 1), (crateHits.calls, onHit[0], onHitEvent.calls));
    }

    [Fact]
    public void projectileFiredInADirectionFliesOnUntilItsDelayEnds() {
      var (missile, _, onHitEvent) = projectile();
      var onHit = new int[1];
      fire(missile, Either<Target, Vector3>.Right(Vector3.left), onHit);
      // Flying left at 20 for 0.9 s gives about -18 on x; the hit fires only once selfDestroyDelay
      // (1 s) has passed.
      seconds(0.9f);
      Assert.Equal(0, onHit[0]);
      near(new Vector3(-18, 0, 0), missile.transform.position, 0.5f);
      seconds(0.2f);
      Assert.Equal((1, 1), (onHit[0], onHitEvent.calls));

      var (stopped, _, _) = projectile();
      var init = new SeekingProjectileMovement.Init(stopped, Either<Target, Vector3>.Right(Vector3.up), Vector3.zero);
      init.onHit += () => onHit[0]++;
      frames(2);
      // Disposing the Init stops the projectile: it stays put and its onHit never fires, leaving
      // the count at 1.
      init.Dispose();
      var at = stopped.transform.position;
      seconds(2);
      Assert.Equal(at, stopped.transform.position);
      Assert.Equal(1, onHit[0]);
    }

    [Fact]
    public void projectileEndsOnAnInactiveTargetWithoutHurtingIt() {
      var (crate, crateHits) = target(new Vector3(3, 0, 0));
      crate.gameObject.SetActive(false);
      var (missile, _, _) = projectile();
      var onHit = new int[1];
      fire(missile, Either<Target, Vector3>.Left(crate), onHit);
      // An inactive target ends the flight with onHit, but the crate's own hit events stay at
      // zero.
      seconds(0.5f);
      Assert.Equal((0, 1), (crateHits.calls, onHit[0]));
    }

    [Fact]
    public void projectileImageFacesAlongItsFlight() {
      var go = inactive("shell");
      var image = new GameObject("image").transform;
      image.SetParent(go.transform);
      var body = go.AddComponent<Rigidbody2D>();
      add<ProjectileMovement>(go, ("projectileImage", image), ("body", body));
      go.SetActive(true);
      body.velocity = new Vector2(0, -3);
      frames(1);
      // A velocity of (0, -3) points the image's right axis straight down.
      near(Vector3.down, image.right);
    }
  }
}
