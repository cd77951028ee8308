/*
 * Tests small animation and physics helpers: path and target movers, a sprite flipbook, particle
 * colour and sprite alpha changes, a tag-filtered spawner and random forces. Each test configures
 * a component on an inactive object and activates it. It then samples positions, sprites or
 * velocities frame by frame or after a span of seconds.
 */
using System.Collections.Generic;
using Assets.MiniScripts.MagicForfest;
using Assets.Textures.Props.Zombie_Race.miniScripts;
using unity_setting_handles;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelScripts {
  public class MoverTests : EngineTest {
    /// <summary>
    /// Creates an empty object at (x, y) to serve as a waypoint or target.
    /// </summary>
    static Transform point(float x, float y) {
      var t = new GameObject("point").transform;
      t.position = new Vector3(x, y, 0);
      return t;
    }

    [Fact]
    public void pathMoverVisitsItsWaypointsAndCompletesOnce() {
      var count = new int[1];
      var mover = inactive("mover");
      add<MovePathAnimation>(mover,
        ("speed", 10f), ("loop", false), ("Path", new[] { point(1, 0), point(1, 1) }), ("onComplete", counting(count)));
      mover.SetActive(true);
      var visited = new List<Vector3>();
      // Positions are recorded every frame, so the test can check the order in which waypoints
      // were reached and not only where the mover ends up.
      for (var i = 0; i < 20; i++) {
        frames(1);
        visited.Add(mover.transform.position);
      }
      int first = visited.FindIndex(v => v == new Vector3(1, 0, 0)), second = visited.FindIndex(v => v == new Vector3(1, 1, 0));
      // The first waypoint must be hit exactly, and before the second.
      Assert.InRange(first, 0, second - 1);
      near(new Vector3(1, 1, 0), mover.transform.position);
      // With loop off the mover ends on the last point and runs onComplete once.
      Assert.Equal(1, count[0]);
    }

    [Fact]
    public void loopingPathGoesBackToTheStart() {
      var mover = inactive("mover");
      // No loop value is given; at speed 50, both points must show up within ten frames.
      add<MovePathAnimation>(mover, ("speed", 50f), ("Path", new[] { point(1, 0), point(0, 0) }));
      mover.SetActive(true);
      frames(3);
      var seen = new List<Vector3>();
      for (var i = 0; i < 10; i++) { frames(1); seen.Add(mover.transform.position); }
      Assert.Contains(seen, v => v == new Vector3(1, 0, 0));
      Assert.Contains(seen, v => v == new Vector3(0, 0, 0));
    }

    [Fact]
    public void targetMoverReachesItsTargetInTimeAndFiresOnce() {
      var count = new int[1];
      var mover = inactive("mover");
      add<MoveTowardsAnimation>(mover,
        ("moveTo", point(10, 0)), ("useTime", true), ("time", 1f), ("bounds", 0.5f), ("afterReached", counting(count)));
      mover.SetActive(true);
      seconds(0.5f);
      Assert.InRange(mover.transform.position.x, 4f, 6f);
      seconds(1f);
      Assert.InRange(mover.transform.position.x, 9.5f, 10f);
      Assert.Equal(1, count[0]);
    }

    [Fact]
    public void flipbookShowsItsSpritesInTurn() {
      var go = inactive("anim");
      var sprites = new[] { ScriptableObjectSprite("a"), ScriptableObjectSprite("b") };
      add<AnimateSprites>(go, ("sprites", sprites), ("seconds", 0.1f));
      var sr = go.GetComponent<SpriteRenderer>();
      go.SetActive(true);
      var shown = new List<Sprite>();
      for (var i = 0; i < 40; i++) {
        frames(1);
        // A sprite is recorded only when it changes, so shown holds the sequence without repeats.
        if (shown.Count == 0 || shown[shown.Count - 1] != sr.sprite) shown.Add(sr.sprite);
      }
      // The first recorded entry is left out, and the next four must alternate a, b, a, b.
      Assert.Equal(new[] { sprites[0], sprites[1], sprites[0], sprites[1] }, shown.GetRange(1, 4));
    }

    static Sprite ScriptableObjectSprite(string name) => new Sprite { name = name };

    [Fact]
    public void particleColourFadesOverItsDuration() {
      var go = inactive("particles");
      add<ChangeParticleStartColorOverTime>(go);
      var ps = go.GetComponent<ParticleSystem>();
      var main = ps.main;
      // main is a struct view of the module, and setting duration through the copy still changes
      // the particle system.
      main.duration = 1f;
      go.SetActive(true);
      seconds(0.5f);
      // Halfway through the 1 s duration the start colour alpha is about 0.5.
      Assert.InRange(ps.main.startColor.color.a, 0.4f, 0.6f);
    }

    [Fact]
    public void alphaClampSnapsToOpaqueOrClear() {
      var go = inactive("sprite");
      var clamp = add<ClampSpriteA>(go);
      var sr = go.GetComponent<SpriteRenderer>();
      go.SetActive(true);
      // Alpha 0.4 snaps to 0 and 0.6 snaps to 1.
      sr.color = new Color(1, 1, 1, 0.4f);
      clamp.ClampAlpha();
      Assert.Equal(0, sr.color.a);
      sr.color = new Color(1, 1, 1, 0.6f);
      clamp.ClampAlpha();
      Assert.Equal(1, sr.color.a);
    }

    [Fact]
    public void spawnOnTriggerCopiesItsPrefabsForTheTagOnce() {
      var prefab = inactive("coin");
      var go = inactive("spawner");
      go.transform.position = new Vector3(3, 2, 0);
      // Only Enemy-tagged colliders spawn, and onCollidingObject puts the copy under the collider.
      // A coin-tagged car gets no child, and two enemy entries still give one clone at the
      // spawner's position (3,2).
      add<OnTriggerTagSpawn>(go, ("tagMask", Tags.Enemy), ("objectToSpawn", new[] { prefab }), ("onCollidingObject", true));
      go.SetActive(true);

      var car = collider("car", 0, Tags.coin);
      go.SendMessage("OnTriggerEnter2D", car);
      Assert.Equal(0, car.transform.childCount);
      var enemy = collider("enemy", 0, Tags.Enemy);
      go.SendMessage("OnTriggerEnter2D", enemy);
      go.SendMessage("OnTriggerEnter2D", enemy);
      Assert.Equal(1, enemy.transform.childCount);
      var spawned = enemy.transform.GetChild(0);
      Assert.Equal("coin(Clone)", spawned.name);
      near(new Vector3(3, 2, 0), spawned.position);
    }

    [Fact]
    public void randomForcesPushWithinTheirRangesAndLayers() {
      var go = inactive("crate");
      var body = go.AddComponent<Rigidbody2D>();
      // From and To are equal, so the random pick is fixed and exact velocities can be checked:
      // enabling gives (1,2).
      add<RandomForceOnEnable>(go, ("movementFrom", new Vector2(1, 2)), ("movementTo", new Vector2(1, 2)));
      add<RandomForceOnCollision>(go, ("layerMask", (LayerMask) (1 << (int) Layers.Body)), ("movementFrom", new Vector2(0, 5)), ("movementTo", new Vector2(0, 5)));
      var own = go.AddComponent<BoxCollider2D>();
      go.SetActive(true);
      near(new Vector3(1, 2, 0), body.velocity);

      // Terrain is outside the mask and adds nothing, while a Body hit adds (0,5), giving (1,7).
      go.SendMessage("OnCollisionEnter2D", new Collision2D(collider("rock", (int) Layers.Terrain), own));
      near(new Vector3(1, 2, 0), body.velocity);
      go.SendMessage("OnCollisionEnter2D", new Collision2D(collider("car", (int) Layers.Body), own));
      near(new Vector3(1, 7, 0), body.velocity);
    }
  }
}
