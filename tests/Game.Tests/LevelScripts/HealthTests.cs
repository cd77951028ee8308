/*
 * Tests player and monster health. The player side covers Health and HealthManager.cur,
 * ChangingHealth and ChangingHealthTrigger as hazards and pickups, and OnHealthEvent as a
 * threshold watcher. The monster side covers MonsterHealth with its hp events and its health bar.
 * Player tests share static state, so the constructor resets it before each test. Hazards filter
 * hits by layer mask, and a monster can also require a tag.
 */
using Assets.modules.code_events.Events;
using Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager;
using unity_setting_handles;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelScripts {
  public class HealthTests : EngineTest {
    static readonly int body = (int) Layers.Body, terrain = (int) Layers.Terrain;

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test and keeps the
    /// static delay timer and current manager from leaking between tests.
    /// </summary>
    public HealthTests() {
      ChangingHealth.savedTime = 0;
      ChangingHealth.delay = 1.5f;
      HealthManager.cur = null;
    }

    [Fact]
    public void playerDiesOnceWhenHpReachesZeroAndIsRestoredOnRevive() {
      int[] deaths = new int[1], losses = new int[1];
      var player = inactive("player");
      // hp 2, so two spike hits kill the player.
      var health = add<Health>(player, ("hp", 2), ("eventToDie", counting(deaths)), ("eventOnHpLoss", counting(losses)));
      player.SetActive(true);
      var spikes = inactive("spikes");
      add<ChangingHealthTrigger>(spikes, ("layerMask", (LayerMask) (1 << body)), ("hpToChange", -1));
      spikes.SetActive(true);

      for (var i = 0; i < 2; i++) {
        spikes.SendMessage("OnTriggerEnter2D", collider("car", body));
        // Waiting 1.6 s passes the 1.5 s shared delay, so the second hit is not dropped.
        seconds(1.6f);
      }
      Assert.Equal(0, HealthManager.cur.health);
      Assert.Equal((1, 2), (deaths[0], losses[0]));
      // Staying at zero for more frames must not fire the death event again.
      frames(5);
      Assert.Equal(1, deaths[0]);

      // onRevive restores the starting hp of 2, and dropping to zero again fires death a second
      // time.
      health.onRevive();
      Assert.Equal(2, HealthManager.cur.health);
      HealthManager.cur.health = 0;
      frames(1);
      Assert.Equal(2, deaths[0]);
    }

    [Fact]
    public void healthChangesKeepTheirDelayLayerAndMaximum() {
      var player = inactive("player");
      add<Health>(player, ("hp", 3));
      player.SetActive(true);
      var hazard = inactive("hazard");
      var own = hazard.AddComponent<BoxCollider2D>();
      // Delay 1 on this hazard, so the second car hit right after the first is ignored and hp goes
      // from 3 to 2, not to 1.
      add<ChangingHealth>(hazard, ("layerMask", (LayerMask) (1 << body)), ("hpToChange", -1), ("Delay", 1f));
      var heart = inactive("heart");
      // The heart adds 5, but the test expects health to stop at the starting hp of 3.
      add<ChangingHealthTrigger>(heart, ("layerMask", (LayerMask) (1 << body)), ("hpToChange", 5));
      hazard.SetActive(true);
      heart.SetActive(true);

      // The terrain collision is outside the Body mask and changes nothing.
      hazard.SendMessage("OnCollisionEnter2D", new Collision2D(collider("rock", terrain), own));
      Assert.Equal(3, HealthManager.cur.health);
      hazard.SendMessage("OnCollisionEnter2D", new Collision2D(collider("car", body), own));
      hazard.SendMessage("OnCollisionEnter2D", new Collision2D(collider("car", body), own));
      Assert.Equal(2, HealthManager.cur.health);
      seconds(1.1f);
      heart.SendMessage("OnTriggerEnter2D", collider("car", body));
      frames(1);
      Assert.Equal(3, HealthManager.cur.health);
    }

    [Fact]
    public void onHealthEventFiresOnceWhenHealthReachesItsValue() {
      var count = new int[1];
      var player = inactive("player");
      add<Health>(player, ("hp", 3));
      add<OnHealthEvent>(player, ("hp", 1), ("evt", counting(count)));
      player.SetActive(true);
      frames(1);
      // Health is set directly. The event fires once on reaching 1 and stays quiet over the next
      // frames, then fires again after health leaves 1 and comes back.
      HealthManager.cur.health = 1;
      frames(3);
      Assert.Equal(1, count[0]);
      HealthManager.cur.health = 2;
      frames(1);
      HealthManager.cur.health = 1;
      frames(1);
      Assert.Equal(2, count[0]);
    }

    [Fact]
    public void monsterLosesHpFromHitsOfItsLayerAndTagAndDies() {
      int[] damage = new int[1], deaths = new int[1];
      var monster = inactive("monster");
      var onDeath = add<CountingEvent>(monster);
      var onHp1 = add<CountingEvent>(monster);
      // Two hp, hits need both the Body layer and the Enemy tag, 0.5 s must pass between counted
      // hits, and the monster is destroyed 1 s after death.
      var health = add<MonsterHealth>(monster,
        ("startingHp", 2), ("layerMask", (LayerMask) (1 << body)), ("alsoUseTags", true), ("tagMask", Tags.Enemy),
        ("delayBeetwenHits", 0.5f), ("destroyAfterDeath", true), ("destroyAfter", 1f),
        ("onTakeDamage", counting(damage)), ("onDeath", counting(deaths)), ("onDeathEvent", new CodeEvent[] { onDeath }));
      add<MonsterHealthOnHp>(monster, ("hp", 1), ("codeEvents", new CodeEvent[] { onHp1 }));
      var own = monster.AddComponent<BoxCollider2D>();
      monster.SetActive(true);
      frames(1);

      // Each of these lacks either the layer or the tag, so hp stays 2.
      monster.SendMessage("OnTriggerEnter2D", collider("rock", terrain, Tags.Enemy));
      monster.SendMessage("OnTriggerEnter2D", collider("car", body));
      Assert.Equal(2, health.hp.value);

      // The trigger hit counts, but the collision right after falls inside the 0.5 s gap, leaving
      // hp 1 with the hp-1 event run once.
      monster.SendMessage("OnTriggerEnter2D", collider("car", body, Tags.Enemy));
      monster.SendMessage("OnCollisionEnter2D", new Collision2D(collider("car", body, Tags.Enemy), own));
      Assert.Equal((1, 1, 1), (health.hp.value, damage[0], onHp1.calls));

      seconds(0.6f);
      // After the gap the next hit takes hp to 0 and fires the death events once; 1.1 s later the
      // monster is destroyed.
      monster.SendMessage("OnCollisionEnter2D", new Collision2D(collider("car", body, Tags.Enemy), own));
      Assert.Equal((0, 1, 1), (health.hp.value, deaths[0], onDeath.calls));
      seconds(1.1f);
      Assert.True(monster == null);
    }

    [Fact]
    public void monsterHpEventOnItsStartingHpIsRefused() {
      var count = new int[1];
      var monster = inactive("monster");
      add<MonsterHealth>(monster, ("startingHp", 3));
      // An event for hp 3 on a monster that starts at 3 must not fire, even after a frame.
      add<MonsterHealthOnHp>(monster, ("hp", 3), ("onHp", counting(count)));
      monster.SetActive(true);
      frames(1);
      Assert.Equal(0, count[0]);
    }

    [Fact]
    public void healthBarHidesTheSpritesAboveTheHp() {
      var monster = inactive("monster");
      var bars = new[] { new GameObject("bar0").AddComponent<SpriteRenderer>(), new GameObject("bar1").AddComponent<SpriteRenderer>() };
      var health = add<MonsterHealth>(monster, ("startingHp", 2), ("layerMask", (LayerMask) (1 << body)));
      // Each sprite pairs with a value in onHpDisable. After one hit hp is 1, which hides bar1
      // (value 1) and keeps bar0 (value 0).
      add<MonsterHealthBarController>(monster, ("sprites", bars), ("onHpDisable", new[] { 0, 1 }));
      monster.SetActive(true);
      frames(1);
      Assert.True(bars[0].enabled && bars[1].enabled);
      health.DealDamage();
      frames(1);
      Assert.True(bars[0].enabled);
      Assert.False(bars[1].enabled);
    }
  }
}
