/*
 * Puts a hinged wheel under a car, sends it collision messages by hand and checks how the wheel
 * particle components set emission, speed and pose from the contact and the wheel's spin. Each
 * test gets the same rig from the constructor. contactWith makes a 10 by 1 ground collider centred
 * under the wheel, so the contact lies at (2, 0.5). A contact has to be reported every frame: a
 * frame without a message counts as the wheel being in the air.
 */
using Assets.Code;
using unity_setting_handles;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cars {
  /// <summary>Job 36: a wheel sprays particles from where it touches the ground, as fast as it spins.</summary>
  public class WheelParticlesTests : EngineTest {
    static readonly int terrain = (int) Layers.Terrain, body = (int) Layers.Body;
    /// <summary>
    /// Bit mask with only the terrain layer set; the body layer falls outside it.
    /// </summary>
    static readonly LayerMask terrainOnly = 1 << terrain;

    readonly GameObject car;
    readonly Rigidbody2D wheelBody;
    readonly BoxCollider2D wheelCollider;
    readonly HingeJoint2D joint;
    readonly ParticleSystem mud;
    readonly Transform particlesParent, inner;

    public WheelParticlesTests() {
      car = inactive("car");
      var carBody = car.AddComponent<Rigidbody2D>();
      var wheel = new GameObject("left wheel");
      wheel.transform.SetParent(car.transform);
      wheel.transform.position = new Vector3(2, 1, 0);
      wheelCollider = wheel.AddComponent<BoxCollider2D>();
      joint = wheel.AddComponent<HingeJoint2D>();
      joint.connectedBody = carBody;
      // HingeJoint2D requires a Rigidbody2D, so adding the joint also added the body read here.
      wheelBody = wheel.GetComponent<Rigidbody2D>();
      particlesParent = new GameObject("particles").transform;
      particlesParent.SetParent(car.transform);
      inner = new GameObject("inner").transform;
      inner.SetParent(particlesParent);
      mud = inner.gameObject.AddComponent<ParticleSystem>();
    }

    Collision2D contactWith(string name, int layer, string tag = "Untagged") {
      var ground = collider(name, layer, tag);
      ground.size = new Vector2(10, 1);
      ground.transform.position = new Vector3(2, 0, 0);
      return new Collision2D(ground, wheelCollider);
    }

    /// <summary>
    /// Extra fields are set after the defaults; then the car is activated and one frame run before
    /// the test drives it.
    /// </summary>
    WheelParticles wheelParticles(params (string, object)[] more) {
      var wp = add<WheelParticles>(car,
        ("wheelJoint", joint), ("layerMask", terrainOnly), ("particlesParent", particlesParent),
        ("wheelParticles", mud), ("particlesInner", inner), ("emmisionRate", 0.5f), ("speedRate", 0.1f),
        ("rotationForward", new Vector3(0, 0, 30)), ("rotationBack", new Vector3(0, 0, 150)),
        ("posForward", new Vector3(-1, 0, 0)), ("posBack", new Vector3(1, 0, 0)));
      foreach (var (field, value) in more) set(wp, field, value);
      car.SetActive(true);
      frames(1);
      return wp;
    }

    [Fact]
    public void wheelOnTheGroundEmitsFromTheContactAtItsSpinSpeed() {
      wheelParticles();
      Assert.False(mud.emission.enabled);

      // Rates scale with the spin: 360 deg/s times emmisionRate 0.5 is 180 per second, and times
      // speedRate 0.1 a start speed of 36.
      wheelBody.angularVelocity = -360; // clockwise: driving forward
      joint.gameObject.SendMessage("OnCollisionEnter2D", contactWith("ground", terrain));
      frames(1);
      Assert.True(mud.emission.enabled);
      near(180, mud.emission.rateOverTime.constant);
      near(36, mud.main.startSpeed.constant);
      // The parent moves to the contact at the ground's top edge; the inner object takes the
      // forward rotation and position.
      near(new Vector3(2, 0.5f, 0), particlesParent.position);
      near(0, particlesParent.eulerAngles.z);
      near(30, inner.localEulerAngles.z);
      near(new Vector3(-1, 0, 0), inner.localPosition);

      frames(1); // in the air
      Assert.False(mud.emission.enabled);
    }

    [Fact]
    public void onlyContactsOnTheMaskAndTagEmitAndBackwardSpinUsesTheBackPose() {
      wheelParticles(("_withTag", true), ("tagMask", "Mud"));
      wheelBody.angularVelocity = 90; // rolling backwards
      // One contact has the tag but a layer outside the mask, the other is on the mask but
      // untagged; with _withTag set, both are rejected.
      foreach (var wrong in new[] { contactWith("car", body, "Mud"), contactWith("road", terrain) }) {
        joint.gameObject.SendMessage("OnCollisionStay2D", wrong);
        frames(1);
        Assert.False(mud.emission.enabled);
      }

      joint.gameObject.SendMessage("OnCollisionStay2D", contactWith("mud", terrain, "Mud"));
      frames(1);
      Assert.True(mud.emission.enabled);
      // Positive spin rolls backwards: 90 times 0.5 gives 45, and the back pose is used.
      near(45, mud.emission.rateOverTime.constant);
      near(150, inner.localEulerAngles.z);
      near(new Vector3(1, 0, 0), inner.localPosition);
    }

    [Fact]
    public void withoutParticlesUnderItsSearchRootTheComponentTurnsItselfOff() {
      var found = add<WheelParticlesFromComponent>(car,
        ("wheelJoint", joint), ("layerMask", terrainOnly), ("particlesParent", particlesParent), ("searchIn", car.transform));
      var empty = new GameObject("empty").transform;
      empty.SetParent(car.transform);
      var none = add<WheelParticlesFromComponent>(car,
        ("wheelJoint", joint), ("layerMask", terrainOnly), ("particlesParent", particlesParent), ("searchIn", empty));
      car.SetActive(true);
      frames(1);
      Assert.True(found.enabled);
      // With no ParticleSystem under the empty search root, the second component disables itself.
      Assert.False(none.enabled);

      wheelBody.angularVelocity = -100;
      joint.gameObject.SendMessage("OnCollisionEnter2D", contactWith("ground", terrain));
      frames(1);
      Assert.True(mud.emission.enabled);
      // A spin of -100 deg/s gives a rate of 100 here.
      near(100, mud.emission.rateOverTime.constant);
    }

    [Fact]
    public void legacyParticlesFollowTheJointSpeedAndEmitOnlyOnTheMask() {
      var legacy = add<WheelParticlesLegacy>(car,
        ("wheelJoint", joint), ("mudParticles", mud), ("layerMask", terrainOnly), ("emmisionRate", 2f));
      car.SetActive(true);
      wheelBody.angularVelocity = -50;
      joint.gameObject.SendMessage("OnCollisionEnter2D", contactWith("car", body));
      frames(1);
      Assert.False(mud.emission.enabled);
      // The legacy component sets the rate from the spin (50 times 2) even on a contact outside
      // the mask, but leaves emission off there.
      near(100, mud.emission.rateOverTime.constant);

      joint.gameObject.SendMessage("OnCollisionEnter2D", contactWith("ground", terrain));
      frames(1);
      Assert.True(mud.emission.enabled);
    }
  }
}
