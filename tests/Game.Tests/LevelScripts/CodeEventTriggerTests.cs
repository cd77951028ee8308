/*
 * Tests the components that run code events and UnityEvents from trigger, collision and destroy
 * messages. Each test builds an object inactive, attaches components with their fields set by
 * name, and activates it. It then sends the physics messages by hand with SendMessage and steps
 * frames or seconds before asserting. One-element int arrays passed to counting are read back as
 * event counters, and CountingEvent components record how often a code event ran. Layers decide
 * which colliders count, with Terrain as the collider that should be ignored.
 */
using Assets.Code.Utils;
using Assets.MiniScripts.CodeEvents;
using Assets.MiniScripts.CodeEventsGO;
using Assets.MiniScripts.Util;
using Assets.modules.code_events.Events;
using Assets.modules.code_events.Triggers;
using Assets.modules.code_events_fkr.Triggers;
using unity_setting_handles;
using UnityEngine;
using Xunit;

namespace Game.Tests.LevelScripts {
  public class CodeEventTriggerTests : EngineTest {
    /// <summary>
    /// Layer indices cast from the Layers enum, used both as the layer of the colliders the tests
    /// create and to build masks with 1 &lt;&lt; index.
    /// </summary>
    static readonly int body = (int) Layers.Body, wheel = (int) Layers.Wheel, terrain = (int) Layers.Terrain;

    [Fact]
    public void triggerRunsItsEventsOnceForTheCarBody() {
      var count = new int[1];
      // Kept inactive while fields are set, so Awake and OnEnable see the configured values when
      // SetActive(true) runs.
      var go = inactive("trigger");
      var destroy = add<DestroyCollidingObject>(go);
      // The destroy component is wired as the collision code event, so it receives the game object
      // of whatever entered.
      add<UnityEventOnTrigger>(go, ("unityEvent", counting(count)), ("codeEventCollision", new CodeEventGameObject[] { destroy }));
      go.SetActive(true);

      // A Terrain collider must not fire the trigger at all.
      go.SendMessage("OnTriggerEnter2D", collider("rock", terrain));
      Assert.Equal(0, count[0]);

      var car = collider("car", body);
      // Two Body colliders enter back to back; with onlyOnce at its default the second is ignored,
      // so the count stays at 1.
      go.SendMessage("OnTriggerEnter2D", car);
      go.SendMessage("OnTriggerEnter2D", collider("car2", body));
      // Object.Destroy takes effect at the end of the frame, so one frame passes before the car's
      // game object compares equal to null.
      frames(1);
      Assert.Equal(1, count[0]);
      Assert.True(car.gameObject == null);
    }

    [Fact]
    public void disabledTriggerDoesNothingAndOnlyOnceCanBeTurnedOff() {
      var count = new int[1];
      var go = inactive("trigger");
      var trigger = add<UnityEventOnTrigger>(go, ("unityEvent", counting(count)), ("onlyOnce", false));
      go.SetActive(true);
      // While disabled the component must ignore the entry, so of three entries only the last two
      // count.
      trigger.enabled = false;
      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      trigger.enabled = true;
      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      Assert.Equal(2, count[0]);
    }

    [Fact]
    public void enterExitFiresWhenTheFirstBodyEntersAndTheLastLeaves() {
      int[] enters = new int[1], exits = new int[1];
      var go = inactive("zone");
      add<UnityEventOnTriggerEnterExit>(go,
        ("onEnterUnityEvent", counting(enters)), ("onExitUnityEvent", counting(exits)), ("onlyOnce", false));
      go.SetActive(true);
      Collider2D a = collider("a", body), b = collider("b", body);
      go.SendMessage("OnTriggerEnter2D", a);
      go.SendMessage("OnTriggerEnter2D", b);
      // a leaves while b is still inside, so no exit fires yet; counts go (1,0) and reach (1,1)
      // only when the last body, b, leaves.
      go.SendMessage("OnTriggerExit2D", a);
      Assert.Equal((1, 0), (enters[0], exits[0]));
      go.SendMessage("OnTriggerExit2D", b);
      Assert.Equal((1, 1), (enters[0], exits[0]));
    }

    [Fact]
    public void preciseEnterExitFollowsTheStayMessages() {
      var go = inactive("zone");
      var onEnter = add<CountingEvent>(go);
      var onExit = add<CountingEvent>(go);
      add<UnityEventOnTriggerEnterExitPrecise>(go,
        ("onEnterCodeEvent", new CodeEvent[] { onEnter }), ("onExitCodeEvent", new CodeEvent[] { onExit }));
      go.SetActive(true);
      frames(1);

      // Only a stay message is sent. The enter event runs after one frame and the exit event the
      // frame after, once stay messages stop arriving.
      go.SendMessage("OnTriggerStay2D", collider("car", body));
      frames(1);
      Assert.Equal((1, 0), (onEnter.calls, onExit.calls));
      frames(1);
      Assert.Equal((1, 1), (onEnter.calls, onExit.calls));
    }

    [Fact]
    public void goAndBehaviourSwitchesReactToBodyAndWheel() {
      var target = new GameObject("target");
      var behaviourHolder = new GameObject("holder");
      var light = behaviourHolder.AddComponent<Light>();
      var go = inactive("switch");
      // enable false makes both switches turn their targets off when triggered.
      add<DisableEnableGOOnTrigger>(go, ("go", target), ("enable", false));
      add<DisableEnableBehaviourOnTrigger>(go, ("behaviour", light), ("enable", false));
      go.SetActive(true);
      frames(1);

      // Terrain leaves the target and the light untouched, while a Wheel collider turns both off.
      go.SendMessage("OnTriggerEnter2D", collider("rock", terrain));
      Assert.True(target.activeSelf && light.enabled);
      go.SendMessage("OnTriggerEnter2D", collider("wheel", wheel));
      Assert.False(target.activeSelf || light.enabled);
    }

    [Fact]
    public void switchesWithoutTargetRemoveThemselves() {
      var go = inactive("switch");
      // Added with no target; after one frame both components have removed themselves from the
      // object.
      add<DisableEnableGOOnTrigger>(go);
      add<EnableOnTrigger>(go);
      go.SetActive(true);
      frames(1);
      Assert.Null(go.GetComponent<DisableEnableGOOnTrigger>());
      Assert.Null(go.GetComponent<EnableOnTrigger>());
    }

    [Fact]
    public void enableOnTriggerWaitsForItsCooldown() {
      var target = new GameObject("target");
      var script = target.AddComponent<CountingEvent>();
      script.enabled = false;
      var go = inactive("switch");
      // One second cooldown: the entry at 0.5 s is ignored and the entry at 1.1 s enables the
      // script again.
      add<EnableOnTrigger>(go, ("behaviour", script), ("cooldown", 1f));
      go.SetActive(true);
      frames(1);

      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      Assert.True(script.enabled);
      // Turned off by hand so the effect of the next entry can be seen.
      script.enabled = false;
      seconds(0.5f);
      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      Assert.False(script.enabled);
      seconds(0.6f);
      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      Assert.True(script.enabled);
    }

    [Fact]
    public void collisionExitFiltersByLayerMask() {
      var count = new int[1];
      var go = inactive("platform");
      var log = add<LogCollidingObjectName>(go);
      // The mask holds only the Body layer, so the terrain exit is filtered out and the car exit
      // runs both the UnityEvent and the logging code event.
      add<UnityEventOnCollisionExit>(go,
        ("layerMask", (LayerMask) (1 << body)), ("unityEvent", counting(count)),
        ("codeEventCollision", new CodeEventGameObject[] { log }));
      var own = go.AddComponent<BoxCollider2D>();
      go.SetActive(true);
      go.SendMessage("OnCollisionExit2D", new Collision2D(collider("rock", terrain), own));
      Assert.Equal(0, count[0]);
      go.SendMessage("OnCollisionExit2D", new Collision2D(collider("car", body), own));
      Assert.Equal(1, count[0]);
    }

    [Fact]
    public void collidingObjectEventsActOnTheObjectThatHit() {
      var victim = inactive("victim");
      // Health 2 and one damage per hit: the first hit leaves the victim alive and the second
      // destroys it.
      add<ObjectHealthManager>(victim, ("health", 2));
      var victimCollider = victim.AddComponent<BoxCollider2D>();
      victim.SetActive(true);
      var go = inactive("spikes");
      var damage = add<DealDamageObjectHealthManager>(go, ("damageToDeal", 1));
      var turnOff = add<TurnOffCollidingObjectCollider>(go);
      go.SetActive(true);

      // onEvent is called directly with the hit object, with no physics message involved.
      damage.onEvent(victim);
      frames(1);
      Assert.True(victim != null);
      var other = inactive("other");
      add<ObjectHealthManager>(other, ("health", 1));
      other.SetActive(true);
      damage.onEvent(other); // another object hit: its own health is taken
      frames(1);
      Assert.True(other == null && victim != null);
      // Turning the collider off does not shield the victim from damage dealt through onEvent.
      turnOff.onEvent(victim);
      Assert.False(victimCollider.enabled);
      damage.onEvent(victim);
      frames(1);
      Assert.True(victim == null);
    }

    [Fact]
    public void destroyRunsItsCodeEvents() {
      var count = new int[1];
      var go = inactive("watched");
      var onDestroy = add<CountingEvent>(go);
      add<UnityEventOnDestroy>(go, ("codeEvents", new CodeEvent[] { onDestroy }), ("unityEvent", counting(count)));
      go.SetActive(true);

      // The destroy callbacks only run once Unity finishes destroying at the end of the frame, so
      // nothing has fired right after Destroy.
      Object.Destroy(go);
      Assert.Equal(0, count[0]);
      frames(1);
      Assert.Equal((1, 1), (onDestroy.calls, count[0]));
    }

    [Fact]
    public void referenceEventRunsTheHoldersWithItsId() {
      var go = new GameObject("holders");
      var seven = go.AddComponent<CountingEvent>();
      var eight = go.AddComponent<CountingEvent>();
      // Two holders on one object with IDs 7 and 8; firing ID 7 must run only the events of the
      // first holder.
      go.AddComponent<ReferenceEventLegacy>().codeEvent = new CodeEvent[] { seven };
      go.AddComponent<ReferenceEventLegacy>().codeEvent = new CodeEvent[] { eight };
      // GetComponents indexes follow the order the components were added, so index 0 is the holder
      // of seven.
      go.GetComponents<ReferenceEventLegacy>()[0].ID = 7;
      go.GetComponents<ReferenceEventLegacy>()[1].ID = 8;
      var fire = new GameObject("fire").AddComponent<DoReferenceEventLegacy>();
      set(fire, "ID", 7);
      fire.onEvent();
      Assert.Equal((1, 0), (seven.calls, eight.calls));
    }
  }
}
