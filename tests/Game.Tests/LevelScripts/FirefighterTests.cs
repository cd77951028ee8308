/*
 * Tests the firefighter level pieces: fires that lose health and fade, a water cannon that picks
 * fire triggers as targets, and a monkey that runs in, sprays and turns back. A loader that hands
 * a level sound to fires is also tested. The helpers build a fire with a trigger and a child flame
 * particle system, and a monkey whose child cannon owns the water particles. Tests drive time with
 * frames and seconds, then read emission rates, velocity, scale and layer to see each stage.
 */
using System.Linq;
using Assets.Code.Firefighters;
using Assets.modules.module_sounds;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.LevelScripts {
  public class FirefighterTests : EngineTest {
    /// <summary>
    /// Makes a SoundInfo with a short generated clip named after the sound, so played sounds can be
    /// matched by clip name.
    /// </summary>
    static SoundInfo sound(string name) {
      var s = ScriptableObject.CreateInstance<SoundInfo>();
      s.name = name;
      set(s, "_clip", AudioClip.Create(name, 500, 1, 1000, false));
      return s;
    }

    /// <summary>
    /// Places a fire at x with a lifeTime of 2; its fireExtinguished event increments the
    /// extinguished counter.
    /// </summary>
    static (FirefighterFire fire, BoxCollider2D trigger, ParticleSystem flames) fire(
      float x, int[] extinguished, SoundInfo extinguishedSound = null
    ) {
      var go = inactive("fire");
      go.transform.position = new Vector3(x, 0, 0);
      var trigger = go.AddComponent<BoxCollider2D>();
      trigger.isTrigger = true;
      var flames = new GameObject("flames").AddComponent<ParticleSystem>();
      flames.transform.SetParent(go.transform);
      var f = add<FirefighterFire>(go, ("lifeTime", 2f), ("fireExtinguished", counting(extinguished)),
        ("extinguishedSound", extinguishedSound));
      go.SetActive(true);
      return (f, trigger, flames);
    }

    /// <summary>
    /// Monkey with a five second activeTime; the cannon gets the water particles, and the monkey
    /// gets the body and the cannon.
    /// </summary>
    static (FirefighterMonkey monkey, Rigidbody2D body, FirefighterCannon cannon, ParticleSystem water) monkey() {
      var go = inactive("monkey");
      var body = go.AddComponent<Rigidbody2D>();
      var cannonGo = new GameObject("cannon");
      cannonGo.transform.SetParent(go.transform);
      var water = cannonGo.AddComponent<ParticleSystem>();
      var cannon = add<FirefighterCannon>(cannonGo, ("waterParticles", water));
      var m = add<FirefighterMonkey>(go, ("body", body), ("cannon", cannon), ("activeTime", 5f));
      go.SetActive(true);
      return (m, body, cannon, water);
    }

    // Job 59: the monkey runs in, sprays the fire it meets until it goes out, then turns back
    [Fact]
    public void monkeyPutsOutTheFireItMeetsAndGoesBack() {
      var extinguished = new int[1];
      var (_, trigger, flames) = fire(10, extinguished);
      var (m, body, cannon, water) = monkey();
      // A few frames let the monkey start moving right, toward the fire at x 10.
      frames(5);
      Assert.True(body.velocity.x > 0);
      // Sending the fire's trigger to the monkey's body makes it the cannon's active target.
      body.SendMessage("OnTriggerEnter2D", trigger);
      Assert.Same(trigger, cannon.activeTarget);

      // At 1.5 s of the 2 s lifetime the flames are below their full rate of 10, but the fire has
      // not gone out.
      seconds(1.5f);
      Assert.True(water.emission.enabled);
      Assert.Equal(0, extinguished[0]);
      Assert.True(flames.emission.rateOverTime.constant < 10);

      // At 3 s the fire is out: its trigger is off, the flames are at rate 0, and the cannon is
      // idle. The monkey is flipped with the cannon on the Enemy layer, and a second later it
      // moves left.
      seconds(1.5f);
      Assert.Equal(1, extinguished[0]);
      Assert.False(trigger.enabled);
      Assert.Equal(0, flames.emission.rateOverTime.constant);
      Assert.Null(cannon.activeTarget);
      Assert.False(water.emission.enabled);
      Assert.True(m.transform.localScale.x < 0);
      Assert.Equal((int) Layers.Enemy, cannon.gameObject.layer);
      seconds(1);
      Assert.True(body.velocity.x < 0);
    }

    [Fact]
    public void fireFadesWithItsHealthAndGoesOutOnceWithItsSound() {
      var extinguished = new int[1];
      var (f, trigger, flames) = fire(0, extinguished, sound("hiss"));
      // A second, solid collider that must stay enabled when only the trigger is turned off.
      var solid = f.gameObject.AddComponent<BoxCollider2D>();
      Assert.Equal(Tags.fire, f.tag);

      // One damage point brings the rate near 5.5. The third point puts the fire out once and
      // plays the hiss sound exactly once.
      f.takeDamage(1);
      near(5.5f, flames.emission.rateOverTime.constant);
      f.takeDamage(1);
      f.takeDamage(1);
      Assert.Equal(1, extinguished[0]);
      Assert.Equal(0, flames.emission.rateOverTime.constant);
      Assert.False(trigger.enabled);
      Assert.True(solid.enabled);
      Assert.Single(PlayedSounds.all, s => s.clip.name == "hiss");
    }

    [Fact]
    public void cannonAimsOnlyAtFiresAndSpraysOnlyWhenOn() {
      var body = new GameObject("truck").AddComponent<Rigidbody2D>();
      var cannon = new GameObject("cannon").AddComponent<FirefighterCannon>();
      // init hands the cannon the body whose trigger messages it reacts to.
      cannon.init(body);
      var counts = new int[1];
      var (_, firstTrigger, firstFlames) = fire(5, counts);
      var (_, secondTrigger, _) = fire(8, counts);

      // A collider that is not a fire is ignored, and of two fires the first to enter stays the
      // target.
      body.SendMessage("OnTriggerEnter2D", collider("rock"));
      Assert.Null(cannon.activeTarget);
      body.SendMessage("OnTriggerEnter2D", firstTrigger);
      body.SendMessage("OnTriggerEnter2D", secondTrigger);
      Assert.Same(firstTrigger, cannon.activeTarget);
      // The cannon has not been switched on, so after a second the first fire still burns at its
      // full rate of 10.
      seconds(1);
      Assert.Equal(10, firstFlames.emission.rateOverTime.constant);

      // When the current target leaves, the next fire still in range takes over.
      body.SendMessage("OnTriggerExit2D", firstTrigger);
      Assert.Same(secondTrigger, cannon.activeTarget);
      cannon.enableCannon(true);
      // After 2.1 s of spraying the second fire is out, the first fire's trigger is still on, and
      // no target is left.
      seconds(2.1f);
      Assert.Equal(1, counts[0]);
      Assert.True(firstTrigger.enabled);
      Assert.Null(cannon.activeTarget);
    }

    [Fact]
    public void monkeyTurnsBackWhenItsTimeIsUpWithoutFire() {
      var (m, body, _, _) = monkey();
      // With no fire met, once the five second activeTime has passed the monkey flips and moves to
      // the Enemy layer, then heads left.
      seconds(5.2f);
      Assert.True(m.transform.localScale.x < 0);
      Assert.Equal((int) Layers.Enemy, m.gameObject.layer);
      seconds(2);
      Assert.True(body.velocity.x < 0);
    }

    [Fact]
    public void firefightersOnLoadGiveTheirSoundOnlyToFiresWithout() {
      var own = sound("own");
      var (silent, _, _) = fire(0, new int[1]);
      var (loud, _, _) = fire(3, new int[1], own);
      var onLoad = new GameObject("level").AddComponent<FirefightersOnLoad>();
      onLoad.extinguishedSound = sound("level");
      // run gives the level sound only to the fire created without one, and the fire with its own
      // sound keeps it.
      onLoad.run();
      Assert.Same(onLoad.extinguishedSound, silent.extinguishedSound);
      Assert.Same(own, loud.extinguishedSound);
    }
  }
}
