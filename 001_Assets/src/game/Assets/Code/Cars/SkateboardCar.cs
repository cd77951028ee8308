/*
 * Tracks rail contact and speed into reactive values on each physics step, and pushes an event
 * when the board first touches an obstacle layer while not invulnerable. The collision
 * subscriptions set up in init feed a frame counter that updatePhysicsInner reads and then
 * advances. Outside callers set the invulnerable and knocked-down flags, and report state changes
 * and pauses through soundControl and pauseSounds, which both end in refreshRollingSound.
 */
using System;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Cars {
  /// <summary>
  /// A skateboard: a car that rides rails and is knocked down by obstacles (unless invulnerable), with sounds for what
  /// the skater does. Its play UI drives its animations and jumps.
  /// </summary>
  public class SkateboardCar : Car {
    [SerializeField, Tooltip("Layers whose colliders are rails the board slides on.")] LayerMask railLayers;
    [SerializeField, Tooltip("Layers whose colliders knock the skater down when the board hits them.")] LayerMask obstacleLayers;
    [SerializeField, Tooltip("Played when the skater starts doing something.")] StateSound[] stateSounds = F.emptyArray<StateSound>();
    [SerializeField, Tooltip("Loops while the board rolls on the ground or a rail.")] ContinuousSoundPlayer rollingSound;

    [Serializable]
    public class StateSound {
      public SkateboardAnimState state;
      public SoundInfo sound;
    }

    /// <summary>
    /// Rail contact outlasts the last touch so that short gaps in collision stays do not drop
    /// railing: once a touch sets the counter to 0, isRailing reads true for the next four updates
    /// (counter 0 to 3) and false on the fifth.
    /// </summary>
    const int RAIL_CONTACT_FRAMES = 3;

    readonly IRxRef<bool> _isRailing = RxRef.a(false);
    readonly IRxRef<float> _carVelocity = RxRef.a(0f);
    readonly Subject<Unit> _obstacleHit = new Subject<Unit>();
    /// <summary>
    /// Starts above the limit, so the board is not railing before any contact.
    /// </summary>
    int framesSinceRailContact = RAIL_CONTACT_FRAMES + 1;
    bool invulnerable, knockedDown, soundsPaused;
    SkateboardAnimState soundState = SkateboardAnimState.Idle;

    public IRxVal<bool> isRailing => _isRailing;
    public IRxVal<float> carVelocity => _carVelocity;
    public com.beltelor.TLPLib.Reactive.IObservable<Unit> obstacleHit => _obstacleHit;

    public override void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData) {
      base.init(realPlayer, startingHealth, carInitData);
      collisionEnterStays.subscribe(gameObject, c => {
        if (inLayers(c, railLayers)) framesSinceRailContact = 0;
      });
      collisionEnters.subscribe(gameObject, c => {
        if (!invulnerable && inLayers(c, obstacleLayers)) _obstacleHit.push(F.unit);
      });
    }

    /// <summary>
    /// Tests the hit object's layer bit in the mask; for example, layer 12 passes only when bit 1
    /// &lt;&lt; 12 is set. A destroyed object gives false.
    /// </summary>
    static bool inLayers(Collision2D c, LayerMask layers) => c.gameObject && (layers.value & (1 << c.gameObject.layer)) != 0;

    protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
      // While knocked down, the base gets DriveMode.Nothing, so input cannot drive the board.
      base.updatePhysicsInner(knockedDown ? DriveMode.Nothing : driveMode, tilt, wheelsInAir);
      // The counter is read before it is incremented, so a contact that sets it to 0 counts for
      // this step.
      _isRailing.value = framesSinceRailContact <= RAIL_CONTACT_FRAMES;
      framesSinceRailContact++;
      _carVelocity.value = body.velocity.magnitude;
    }

    public void setInvulnerabilityState(bool invulnerable) => this.invulnerable = invulnerable;
    public void setKnockedDownState(bool knockedDown) => this.knockedDown = knockedDown;

    public void soundControl(SkateboardAnimState oldState, SkateboardAnimState newState) {
      soundState = newState;
      // A state sound plays only when the state changes; repeated calls with the same state only
      // refresh the loop.
      if (oldState != newState)
        foreach (var stateSound in stateSounds)
          if (stateSound.state == newState && stateSound.sound) stateSound.sound.play();
      refreshRollingSound();
    }

    public void pauseSounds(bool paused) {
      soundsPaused = paused;
      refreshRollingSound();
    }

    void refreshRollingSound() {
      if (!rollingSound) return;
      // The loop plays only while unpaused and in Riding, Kicking or Railing.
      var rolling = !soundsPaused && (
        soundState == SkateboardAnimState.Riding || soundState == SkateboardAnimState.Kicking
        || soundState == SkateboardAnimState.Railing
      );
      if (rolling) rollingSound.play();
      else rollingSound.stop();
    }
  }
}
