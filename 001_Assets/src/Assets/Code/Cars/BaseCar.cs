/*
 * Defines the shared behaviour of a 2D physics car in Unity: per-step driving with an optional
 * rising speed cap, timed speed boosts, tilt torque, optional health, swappable sprite materials
 * and streams of what the car touches. init records whether a real player drives, builds the
 * health, the optional sprites and engine sound, sets the centre of mass, and replaces the trigger
 * streams with ones filtered by the Finish tag. updatePhysics works on one fixed step, since the
 * cap grows by Time.fixedDeltaTime: it adjusts the cap, lets the subclass hook act, then passes
 * the resulting max speed to every car component. LateUpdate then hands the drive mode and wheel
 * collision from the last step to the sprites, so the two share lastDriveMode and
 * lastWheelCollision.
 */
using System;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.components;
using Assets.Code.Cars.Customizable;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using Smooth.Pools;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;
using UnityObject = UnityEngine.Object;

// ReSharper disable InconsistentNaming
// ReSharper disable VirtualMemberNeverOverriden.Global

namespace Assets.Code {
  [AdvancedInspector(true)]
  public abstract class BaseCar : MonoBehaviour, IMB_LateUpdate {
    public const float baseMaxSpeed = 30;

    /// <summary>
    /// Groups the max-speed fields, the live velocity and the computed cap under one inspector
    /// heading.
    /// </summary>
    const string
      MAX_SPEED = "Max Speed";

    [Help(HelpType.Info, "Set this to true only on simple cars. No trains, no cars with trailers/multiple parts")]
    [SerializeField] bool _canRevive;

    /// <summary>
    /// When true, startedDriving stays false until updatePhysics gets a drive mode other than
    /// Nothing; when false, the first call sets it.
    /// </summary>
    [Help(HelpType.Info, "Set this to true only on simple cars. No trains, no cars with trailers/multiple parts")]
    [SerializeField] bool breakAtStart;

    [NotNull] [SerializeField, FormerlySerializedAs("body")] Rigidbody2D _body;

    public UnityOptionFloat spritesScale = new UnityOptionFloat();
    public UnityOptionVector2 spritesOffset = new UnityOptionVector2();

    /// <summary>
    /// Not read in this class; subclasses can read them, and handleTilt takes parameters of the
    /// same meaning.
    /// </summary>
    [SerializeField] protected float
      tiltStrength = 250,
      maxTiltSpeed = 150;

    /// <summary>
    /// init converts this transform's world position into the body's local space to set the centre
    /// of mass.
    /// </summary>
    [NotNull] [SerializeField] Transform centerOfMass;

    /// <summary>
    /// Hard cap; with incremental speed on, the growing cap never passes it.
    /// </summary>
    [Group(MAX_SPEED)] public float maxSpeed = 20;
    /// <summary>
    /// Floor of the growing cap, and its value while the car is slow.
    /// </summary>
    [Group(MAX_SPEED), Inspect(nameof(useIncrementalMaxSpeed))] [SerializeField] float startingMaxSpeed = 10;
    [Group(MAX_SPEED), Inspect(nameof(useIncrementalMaxSpeed))] [SerializeField] float maxSpeedIncreasePerSecond = 5;
    [Group(MAX_SPEED)] [SerializeField] bool incrementalMaxSpeed;

    /// <summary>
    /// Each component runs on every physics step, after the subclass hook, with the current
    /// calculated max speed.
    /// </summary>
    [NotNull, SerializeField] CarComponent[] carComponents = F.emptyArray<CarComponent>();

    [NotNull, SerializeField] protected RocketBoostComponentOption _maybeRocketBoostComponent;

    /// <summary>
    /// Empty subjects until init swaps both for filtered streams of the body's trigger enters.
    /// </summary>
    com.beltelor.TLPLib.Reactive.IObservable<Collider2D> _finishTrigger = new Subject<Collider2D>();
    com.beltelor.TLPLib.Reactive.IObservable<Collider2D> _carTrigger = new Subject<Collider2D>();
    /// <summary>
    /// init makes every child body's collision enters push into _collisionEnters; nothing in this
    /// class pushes _collisionEnterStays.
    /// </summary>
    protected readonly Subject<Collision2D>
      _collisionEnters = new Subject<Collision2D>(),
      _collisionEnterStays = new Subject<Collision2D>();
    /// <summary>
    /// Pushed once per updatePhysics, and only for a real player.
    /// </summary>
    readonly Subject<Unit> _onFixedUpdate = new Subject<Unit>();

    /// <summary>
    /// An end time of -float.MaxValue keeps calculatedBoost at 1 until speedBoost is first called.
    /// </summary>
    float
      boostSpeedMultiplier = 1,
      boostEndTime = -float.MaxValue;
    
    protected bool flippedOver;
    protected bool _wheelPositionsLocked;

    public DriveMode driveModeForSounds { get; protected set; } = DriveMode.Nothing;

    /// <summary>
    /// Caught from the first sprite renderer while still unset, so it keeps the material from
    /// before the first swap.
    /// </summary>
    Material originalMaterial;
    [NonSerialized] public bool materialChanged;

    public bool startedDriving { get; private set; }
    
    [NotNull]
    public Rigidbody2D body => _body;

    bool useIncrementalMaxSpeed => incrementalMaxSpeed;

    public Option<RocketBoostComponent> maybeRocketBoostComponent =>
      _maybeRocketBoostComponent;

    /// Max speed modified by incremental max speed and active boosts
    public float calculatedMaxSpeed => (incrementalMaxSpeed ? modifiedMaxSpeed : maxSpeed) * calculatedBoost;

    /// <summary>
    /// With a multiplier of 1.5 and an end time after Time.time, a maxSpeed of 20 becomes a
    /// calculated max of 30; after the end time it is 20 again.
    /// </summary>
    public float calculatedBoost => boostEndTime > Time.time ? boostSpeedMultiplier : 1;

    public bool canRevive => _canRevive;

    public Option<PlayerCar> maybePlayerCar { get; private set; }

    protected bool realPlayer;

    public com.beltelor.TLPLib.Reactive.IObservable<Collider2D> finishTrigger => _finishTrigger;
    public com.beltelor.TLPLib.Reactive.IObservable<Collider2D> carTrigger => _carTrigger;
    public com.beltelor.TLPLib.Reactive.IObservable<Collision2D> collisionEnters => _collisionEnters;
    public com.beltelor.TLPLib.Reactive.IObservable<Collision2D> collisionEnterStays => _collisionEnterStays;
    public com.beltelor.TLPLib.Reactive.IObservable<Unit> onFixedUpdate => _onFixedUpdate;

    public virtual bool disableCarAudio => false;

    [Inspect, Group(MAX_SPEED), ReadOnly, UsedImplicitly]
    float currentVelocity => body.velocity.magnitude;

    /// <summary>
    /// The cap that grows while the car drives near it; used only while incrementalMaxSpeed is on.
    /// </summary>
    [Group(MAX_SPEED), ReadOnly, Inspect]
    float modifiedMaxSpeed;
    
    /// <summary>
    /// Only reset here; passed to the sprites each LateUpdate.
    /// </summary>
    protected int lastWheelCollision = 0;
    protected DriveMode lastDriveMode = DriveMode.Nothing;
    
    /// <summary>
    /// XOR means pressing both directions or neither gives Nothing; exactly one gives that
    /// direction.
    /// </summary>
    public static DriveMode driveMode(bool forwards, bool backwards) =>
      forwards ^ backwards
        ? forwards
          ? DriveMode.AccelerateForward
          : DriveMode.AccelerateBackward
        : DriveMode.Nothing;

    public Option<Health> healthOpt { get; private set; } = Option<Health>.None;

    /// <summary>
    /// Example with startingMaxSpeed 10, maxSpeed 20, 5 per second and a 0.02 step: the cap starts
    /// at 10; at speed 9.5, driving, 10.5 &gt;= 10 so it becomes 10.1; if speed drops to 5 it falls
    /// back to max(6, 10) = 10.
    /// </summary>
    public void updatePhysics(DriveMode driveMode, float tilt = 0) {
      driveModeForSounds = driveMode;

      if (driveMode != DriveMode.Nothing || !breakAtStart) {
        startedDriving = true;
      }

      if (incrementalMaxSpeed) {
        // Lifts the cap to the floor, which also covers its first use at 0.
        modifiedMaxSpeed = Mathf.Max(modifiedMaxSpeed, startingMaxSpeed);
        var speed = body.velocity.magnitude;
        // Pulls the cap down to one above the current speed, but never under the floor.
        modifiedMaxSpeed = Mathf.Min(modifiedMaxSpeed, Mathf.Max(speed + 1, startingMaxSpeed));
        // Grows only while driving and within one unit of the cap, and never past maxSpeed.
        if (driveMode != DriveMode.Nothing && speed + 1 >= modifiedMaxSpeed)
          modifiedMaxSpeed = Mathf.Min(
            modifiedMaxSpeed + Time.fixedDeltaTime * maxSpeedIncreasePerSecond,
            maxSpeed
          );
      }

      // The adjusted tilt goes to both the subclass hook and every component, so all of them see
      // the same value.
      tilt = updateTilt(tilt);
      updatePhysicsInner(driveMode, tilt);
      foreach (var component in carComponents) {
        component.fixedUpdate(body, calculatedMaxSpeed, driveMode, tilt);
      }

      if (realPlayer) _onFixedUpdate.push(Unit.instance);
      
      // Stored for LateUpdate, which runs after this physics step.
      lastDriveMode = driveMode;
    }

    protected virtual void updatePhysicsInner(DriveMode driveMode, float tilt) { }

    /// <summary>
    /// Adds torque only while the angular velocity is below the cap in the tilt's direction; a tilt
    /// of 0, or a blocked direction, adds nothing.
    /// </summary>
    protected static void handleTilt(
      float tilt, float tiltStrength, float maxTiltSpeed, Rigidbody2D body,
      bool allowPositiveTilt = true, bool allowNegativeTilt = true
    ) {
      if (tilt > 0) {
        if (allowPositiveTilt && body.angularVelocity < maxTiltSpeed) {
          body.AddTorque(tilt * tiltStrength);
        }
      } else if (tilt < 0) {
        if (allowNegativeTilt && body.angularVelocity > -maxTiltSpeed) {
          body.AddTorque(tilt * tiltStrength);
        }
      }
    }

    /// <summary>
    /// Passes the wheel lock, the audio player, the last drive mode and the last wheel collision to
    /// the sprites; without a player car it does nothing.
    /// </summary>
    public void LateUpdate() {
      var hasPlayer = maybePlayerCar.isSome;
      if (hasPlayer) {
        var playerCar = maybePlayerCar.__unsafeGetValue;
        playerCar.sprites.lateUpdate(
          wheelPositionsLocked, 
          playerCar.maybeCarAudioPlayer,
          lastDriveMode, 
          lastWheelCollision, 
          true
        );
      }
    }

    /// <summary>
    /// Looks first under the player car's sprites and only then under the body; if neither holds A,
    /// it returns an error that names the type and this car.
    /// </summary>
    public Either<ErrorMsg, A> getComponent<A>() where A : UnityObject => 
      maybePlayerCar
        .flatMap(player => player.sprites.GetComponentInChildrenOption<A>())
        .or(body.GetComponentInChildrenOption<A>())
        .toRight(() => new ErrorMsg($"Expected to find {typeof(A)} in {this}!", this));

    /// <summary>
    /// Marks the car as changed before the swap, so materialChanged is true even when there is no
    /// player car to change.
    /// </summary>
    public void setMaterial(Material mat) {
      materialChanged = true;
      setMaterialInner(mat);
    }

    /// <summary>
    /// Sets the shared material on every sprite renderer under the player car's sprites, using a
    /// pooled list returned when the using block ends; without a player car it only logs an error.
    /// </summary>
    private void setMaterialInner(Material mat) {
      if (maybePlayerCar.isSome) {
        var playerCar = maybePlayerCar.__unsafeGetValue;
        using (var list = ListPool<SpriteRenderer>.Instance.BorrowDisposable()) {
          playerCar.sprites.GetComponentsInChildren(list.value);
          foreach (var spriteRenderer in list.value) {
            if (!originalMaterial) {
              originalMaterial = spriteRenderer.sharedMaterial;
            }

            spriteRenderer.sharedMaterial = mat;
          }
        }
      } else {
        Log.d.error(LogEntry.tags_(
          $"Called {nameof(setMaterialInner)} on a car which has no {nameof(PlayerCar)}!", 
          ImmutableArray.Create(F.t("car", name)),
          true
        ));
      }
    }

    /// <summary>
    /// Does nothing if no material was ever caught, leaving materialChanged unchanged.
    /// </summary>
    public void restoreMaterial() {
      if (originalMaterial) {
        materialChanged = false;
        setMaterialInner(originalMaterial);
      }
    }

    /// <summary>
    /// Sets health back to its starting value and stops every rigidbody under the body's game
    /// object, linear and angular.
    /// </summary>
    public virtual void resetState() {
      foreach (var health in healthOpt) health.reset();
      lastWheelCollision = 0;
      flippedOver = false;

      lost = false;
      foreach (var rigidBody in body.gameObject.GetComponentsInChildren<Rigidbody2D>()) {
        rigidBody.velocity = Vector2.zero;
        rigidBody.angularVelocity = 0;
      }
    }

    /// <summary>
    /// Example: speed 15 against a calculated max of 20 gives 0.75; a speed above the max gives 1.
    /// </summary>
    public float getCurrentSpeedRatio() {
      return Mathf.Clamp01(body.velocity.magnitude / calculatedMaxSpeed);
    }

    /// <summary>
    /// A new call replaces the multiplier and end time of any running boost rather than stacking
    /// with it.
    /// </summary>
    public void speedBoost(float speedMultiplier, float boostDuration) {
      boostSpeedMultiplier = speedMultiplier;
      boostEndTime = Time.time + boostDuration;
    }

    /// <summary>
    /// Covers every rigidbody under this car's game object, not only the body, and returns the
    /// pooled list afterwards.
    /// </summary>
    public void setGravityScale(float gravity) {
      var list = ListPool<Rigidbody2D>.Instance.Borrow();
      GetComponentsInChildren(list);
      foreach (var rigidBody in list) rigidBody.gravityScale = gravity;
      ListPool<Rigidbody2D>.Instance.Release(list);
    }

    public bool wheelPositionsLocked => _wheelPositionsLocked;

    public bool lost { get; set; }

    /// <summary>
    /// Hook for subclasses to change the tilt each step; by default it passes the input through.
    /// </summary>
    protected virtual float updateTilt(float tilt) => tilt;

    public enum DriveMode : byte { AccelerateForward, AccelerateBackward, Nothing }

    public enum WheelieState : byte { NONE, FRONT, BACK }

    /// <summary>
    /// Data needed only for cars with engine sound: a default drive audio, a mixer group, and a
    /// binding whose loaded asset may carry custom audio.
    /// </summary>
    public struct PlayerCarSpecificInitData : IEquatable<PlayerCarSpecificInitData> {
      public readonly Option<CarAudioDataSO> maybeDefaultCarDriveAudio;
      public readonly AudioMixerGroup audio;
      public readonly CarBinding carBinding;

      public PlayerCarSpecificInitData(
        Option<CarAudioDataSO> maybeDefaultCarDriveAudio, 
        AudioMixerGroup audio, 
        CarBinding carBinding
      ) {
        this.maybeDefaultCarDriveAudio = maybeDefaultCarDriveAudio;
        this.audio = audio;
        this.carBinding = carBinding;
      }

      public override string ToString() =>
        $"PlayerCarSpecificInitData(maybeDefaultCarDriveAudio: {maybeDefaultCarDriveAudio}, audio: {audio}, carBinding: {carBinding})";

      /// <summary>
      /// Hashes are combined with 397; null references count as 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = maybeDefaultCarDriveAudio.GetHashCode();
          hashCode = (hashCode * 397) ^ (audio == null ? 0 : audio.GetHashCode());
          hashCode = (hashCode * 397) ^ (carBinding == null ? 0 : carBinding.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(PlayerCarSpecificInitData other) =>
        maybeDefaultCarDriveAudio.Equals(other.maybeDefaultCarDriveAudio) && Equals(audio, other.audio) &&
        Equals(carBinding, other.carBinding);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is PlayerCarSpecificInitData && Equals((PlayerCarSpecificInitData) obj);
      }

      public static bool operator ==(PlayerCarSpecificInitData left, PlayerCarSpecificInitData right) => left.Equals(right);

      public static bool operator !=(PlayerCarSpecificInitData left, PlayerCarSpecificInitData right) => !left.Equals(right);
    }

    /// <summary>
    /// Everything needed to build the player car: the sprites prefab, its parts, a material factory
    /// and optional audio data.
    /// </summary>
    public struct CarInitData : IEquatable<CarInitData> {
      public readonly CarSprites carSpritesPrefab;
      public readonly PartsForSingleCar carParts;
      public readonly CarMaterialFactory carMaterialFactory;
      public readonly Option<PlayerCarSpecificInitData> specificInitData;

      public CarInitData(
        CarSprites carSpritesPrefab, PartsForSingleCar carParts, 
        CarMaterialFactory carMaterialFactory, Option<PlayerCarSpecificInitData> specificInitData
      ) {
        this.carSpritesPrefab = carSpritesPrefab;
        this.carParts = carParts;
        this.carMaterialFactory = carMaterialFactory;
        this.specificInitData = specificInitData;
      }

      public override string ToString() =>
        $"CarInitData(carSpritesPrefab: {carSpritesPrefab}, carParts: {carParts}, carMaterialFactory: {carMaterialFactory}, specificInitData: {specificInitData})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = (carSpritesPrefab == null ? 0 : carSpritesPrefab.GetHashCode());
          hashCode = (hashCode * 397) ^ carParts.GetHashCode();
          hashCode = (hashCode * 397) ^ (carMaterialFactory == null ? 0 : carMaterialFactory.GetHashCode());
          hashCode = (hashCode * 397) ^ specificInitData.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(CarInitData other) => 
        Equals(carSpritesPrefab, other.carSpritesPrefab) && carParts.Equals(other.carParts) &&
        Equals(carMaterialFactory, other.carMaterialFactory) && specificInitData.Equals(other.specificInitData);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CarInitData && Equals((CarInitData) obj);
      }

      public static bool operator ==(CarInitData left, CarInitData right) => left.Equals(right);

      public static bool operator !=(CarInitData left, CarInitData right) => !left.Equals(right);
    }

    /// <summary>
    /// currentHealth is a reactive ref, so changes reach whatever watches it; maxHealth is
    /// optional.
    /// </summary>
    public struct Health : IEquatable<Health> {
      public readonly IRxRef<uint> currentHealth;
      public readonly Option<uint> maxHealth;
      public readonly uint startingHealth;

      /// <summary>
      /// A positive or negative change goes through addClamped, then is cut to maxHealth when one
      /// is set; without one there is no upper cap here.
      /// </summary>
      public void addHealth(int hp) {
        var newHealth = currentHealth.value.addClamped(hp);
        foreach (var _maxHealth in maxHealth) {
          if (newHealth > _maxHealth) newHealth = _maxHealth;
        }

        currentHealth.value = newHealth;
      }

      public void reset() => currentHealth.value = startingHealth;

      public Health(IRxRef<uint> currentHealth, Option<uint> maxHealth, uint startingHealth) {
        this.currentHealth = currentHealth;
        this.maxHealth = maxHealth;
        this.startingHealth = startingHealth;
      }

      public override string ToString() =>
        $"Health(currentHealth: {currentHealth}, maxHealth: {maxHealth}, startingHealth: {startingHealth})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = (currentHealth == null ? 0 : currentHealth.GetHashCode());
          hashCode = (hashCode * 397) ^ maxHealth.GetHashCode();
          // In unchecked code, a uint above int.MaxValue wraps to a negative int for the hash.
          hashCode = (hashCode * 397) ^ (int) startingHealth;
          return hashCode;
        }
      }

      public bool Equals(Health other) => 
        Equals(currentHealth, other.currentHealth) && maxHealth.Equals(other.maxHealth) && startingHealth == other.startingHealth;

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is Health && Equals((Health) obj);
      }

      public static bool operator ==(Health left, Health right) => left.Equals(right);

      public static bool operator !=(Health left, Health right) => !left.Equals(right);
    }

    /// <summary>
    /// The player car's sprites and, when it has sound, its engine audio player.
    /// </summary>
    public struct PlayerCar : IEquatable<PlayerCar> {
      public readonly CarSprites sprites;
      public readonly Option<CarAudioPlayer> maybeCarAudioPlayer;

      public PlayerCar(CarSprites sprites, Option<CarAudioPlayer> maybeCarAudioPlayer) {
        this.sprites = sprites;
        this.maybeCarAudioPlayer = maybeCarAudioPlayer;
      }

      public override string ToString() =>
        $"PlayerCar(sprites: {sprites}, maybeCarAudioPlayer: {maybeCarAudioPlayer})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = (sprites == null ? 0 : sprites.GetHashCode());
          hashCode = (hashCode * 397) ^ maybeCarAudioPlayer.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(PlayerCar other) => Equals(sprites, other.sprites) && maybeCarAudioPlayer.Equals(other.maybeCarAudioPlayer);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is PlayerCar && Equals((PlayerCar) obj);
      }

      public static bool operator ==(PlayerCar left, PlayerCar right) => left.Equals(right);

      public static bool operator !=(PlayerCar left, PlayerCar right) => !left.Equals(right);
    }
    
    /// <summary>
    /// Implemented by each subclass; None when the car does not use a level number.
    /// </summary>
    public abstract Option<ICarUsingLevelNumber> asCarUsingLevelNumber { get; }

    /// <summary>
    /// Readies the car to drive: whether the player drives it, its health, its sprites with their parts and its
    /// engine sound (a car that disables its audio gets none), its centre of mass, and the streams of what it touches.
    /// </summary>
    public virtual void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData
    ) {
      this.realPlayer = realPlayer;
      // The given hp becomes both current and starting health, and maxHP the optional cap.
      healthOpt = startingHealth.map(hp => new Health(RxRef.a(hp.hp), hp.maxHP, hp.hp));
      // A car that disables audio gets its audio data dropped here, so createPlayerCar finds none
      // and builds no audio player.
      maybePlayerCar = carInitData.map(data => createPlayerCar(
        disableCarAudio
          ? new CarInitData(data.carSpritesPrefab, data.carParts, data.carMaterialFactory, F.none_)
          : data
      ));
      // Turns a world position into the body's local space, which is the frame
      // Rigidbody2D.centerOfMass uses.
      body.centerOfMass = body.transform.InverseTransformPoint(centerOfMass.position);

      // Splits one stream of trigger enters by the Finish tag, so every collider goes to exactly
      // one of the two streams.
      var triggers = body.gameObject.EnsureComponent<TriggerEnter2D>().triggerEnter;
      _finishTrigger = triggers.filter(c => c.CompareTag(unity_setting_handles.Tags.Finish));
      _carTrigger = triggers.filter(c => !c.CompareTag(unity_setting_handles.Tags.Finish));
      // Every child rigidbody gets a collision observer feeding _collisionEnters, with this car's
      // game object passed to the subscription.
      foreach (var rigidBody in GetComponentsInChildren<Rigidbody2D>())
        rigidBody.gameObject.EnsureComponent<Collision2DObs>().collisionEnter.subscribe(gameObject, _collisionEnters.push);
    }
    
    /// <summary>
    /// Spawns the parts with no layer override and the given material factory, then links the
    /// sprites back to this car.
    /// </summary>
    CarSprites createSprites(CarInitData data) {
      var _sprites = Instantiate(data.carSpritesPrefab);
      _sprites.spawnCarParts(
        new CarSprites.LoaderArgs(data.carParts, Option<UnityLayer>.None, data.carMaterialFactory)
      );
      _sprites.init(this);
      return _sprites;
    }

    /// <summary>
    /// An audio player is built only when both the player-specific data and a default drive audio
    /// exist; custom audio from the binding's synchronously loaded asset is preferred over the
    /// default.
    /// </summary>
    PlayerCar createPlayerCar(CarInitData data) {
      var maybeCarAudioPlayer = data
        .specificInitData
        .flatMap(playerData => playerData
          .maybeDefaultCarDriveAudio
          .map(defaultCarDriveAudio => new CarAudioPlayer(
            this, playerData.audio, playerData.carBinding
              .assetLoader.strict.loadSync()
              .maybeCustomCarAudio.getOrElse(defaultCarDriveAudio)
          ))
        );
      return new PlayerCar(createSprites(data), maybeCarAudioPlayer);
    }
  }
}
