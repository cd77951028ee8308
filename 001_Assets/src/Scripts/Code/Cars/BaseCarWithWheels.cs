/*
 * Adds two-wheel contact tracking to BaseCar. It listens to collision streams from both wheel
 * rigidbodies and, for motorcycles, from the rider's head, and those callbacks only store frame
 * counters and the last touched sprite. Once per physics update, the sealed updatePhysicsInner
 * turns those counters into airborne, flipped-over, flip-count and wheelie state, publishes them
 * through reactive values, and then ages the counters. Subclasses supply the driving through the
 * three-argument updatePhysicsInner hook. init must run before any tracking, because it attaches
 * the wheel and head collision observers.
 */
using com.beltelor.LORVARELGame.Data;
using UnityEngine;
using AdvancedInspector;
using com.beltelor.TLPLib.Extensions;
using JetBrains.Annotations;
using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine.Serialization;

namespace Assets.Code {
  /** Car which is attached with 2 wheels. */
  [AdvancedInspector(true)]
  public abstract class BaseCarWithWheels : BaseCar {
    const string MOTORCYCLE = "Motorcycle";

    [NotNull, FormerlySerializedAs("leftWheel")]
    [SerializeField] Rigidbody2D _leftWheel;

    [NotNull, FormerlySerializedAs("rightWheel")]
    [SerializeField] Rigidbody2D _rightWheel;
    
    [AdvancedInspector.Group(MOTORCYCLE)]
    [SerializeField] bool isMotorcycle;
    [AdvancedInspector.Group(MOTORCYCLE), Inspect("isMotorcycleOn")]
    [SerializeField] Rigidbody2D bikerHead;
    [AdvancedInspector.Group(MOTORCYCLE), Inspect("isMotorcycleOn")]
    [SerializeField] UnityOptionMotoCharacterSlots _motoCharacterSlots;

    [UnityEngine.Serialization.FormerlySerializedAs("wheelForce")]
    [SerializeField] protected float _wheelForce = 50.0F;
    /// <summary>
    /// Time when the current one-wheel contact began; it is overwritten at runtime, so the
    /// serialized value only matters until the first wheelie.
    /// </summary>
    [SerializeField] protected float wheelieStart;
    /// <summary>
    /// Set when an airborne car passes quadrant 1 (back) or 3 (front), and cleared when it reaches
    /// quadrant 0 or stays on the ground for more than 20 updates.
    /// </summary>
    bool backflipStarted;
    bool frontflipStarted;
    /// <summary>
    /// Consecutive grounded physics updates of the real player; reset to zero whenever the wheels
    /// count as airborne.
    /// </summary>
    int framesOnGround;

    /// <summary>
    /// Physics updates since each part last reported a collision. The collision handlers zero them
    /// and the end of each real-player update increments them, so a part still counts as touching
    /// for a few updates after contact ends.
    /// </summary>
    int framesSinceWheelLeftCollision;
    int framesSinceWheelRightCollision;
    int framesSinceHeadCollision;

    #region MOTORCYCLE

    [AdvancedInspector.Group(MOTORCYCLE)]
    public bool isMotorcycleOn { get { return isMotorcycle; } }

    readonly Subject<Unit> _headHit = new Subject<Unit>();

    public com.beltelor.TLPLib.Reactive.IObservable<Unit> headHit { get { return _headHit; } }

    readonly RxRef<int> _backflips = new RxRef<int>(0);
    readonly RxRef<int> _frontflips = new RxRef<int>(0);
    readonly RxRef<int> _wheelies = new RxRef<int>(0);
    /// <summary>
    /// Emits (true, 1) for each completed backflip and (false, 1) for each completed frontflip.
    /// </summary>
    readonly Subject<Tpl<bool, int>> _flipPerformed = new Subject<Tpl<bool, int>>();

    public IRxVal<int> backflips { get { return _backflips; } }
    public IRxVal<int> frontflips { get { return _frontflips; } }
    public IRxVal<int> wheelies { get { return _wheelies; } }
    public com.beltelor.TLPLib.Reactive.IObservable<Tpl<bool, int>> flipPerformed { get { return _flipPerformed; } }
    

    readonly RxRef<WheelieState> _wheelieState = new RxRef<WheelieState>(WheelieState.NONE);
    /// <summary>
    /// Wheelie state and quadrant from the previous update; -1 means no quadrant is tracked, and it
    /// can never equal the 1 or 3 that a flip completion checks for.
    /// </summary>
    WheelieState previousWheelie = WheelieState.NONE;
    int previousQuadrant = -1;

    public IRxVal<WheelieState> wheelieState { get { return _wheelieState; } }

    public void setWheelForce(float wheelForce) { _wheelForce = wheelForce; }

    public float wheelForce { get { return _wheelForce; } }
    
    /// <summary>
    /// Increments the wheelie counter for every value other than NONE that wheelieState emits; the
    /// state only becomes non-NONE after one-wheel contact has lasted 1.5 seconds.
    /// </summary>
    void onWheelieIn(WheelieState state) {
      if (state != WheelieState.NONE) _wheelies.value++;
    }

    /// <summary>
    /// Sprite of the last surface a wheel touched since the previous update; each real-player
    /// update publishes it to wheelTouch and then clears it, so wheelTouch is none after any update
    /// without wheel contact.
    /// </summary>
    Option<Sprite> wheelTouchSprite = F.none<Sprite>();

    readonly IRxRef<Option<Sprite>> _wheelTouch = RxRef.a(F.none<Sprite>());
    
    public IRxVal<Option<Sprite>> wheelTouch { get { return _wheelTouch; } }

    readonly IRxRef<bool> _wheelsInAir = RxRef.a(false);
    public IRxVal<bool> wheelsInAir { get { return _wheelsInAir; } }

    protected sealed override void updatePhysicsInner(DriveMode driveMode, float tilt) {
      // Wheels count as airborne once lastWheelCollision reaches 3; onWheelCollision zeroes it and
      // the end of the real-player branch increments it.
      _wheelsInAir.value = lastWheelCollision >= 3;
      updatePhysicsInner(driveMode, tilt, _wheelsInAir.value);

      float rot = body.transform.eulerAngles.z;
      // A motorcycle uses a narrower upside-down range (100 to 240 degrees) than other cars (90 to
      // 270).
      if (!isMotorcycle) {
        flippedOver = rot >= 90 && rot <= 270;
      } else {
        flippedOver = rot >= 100 && rot <= 240;
      }
      if (realPlayer) {
        _wheelTouch.value = wheelTouchSprite;
        wheelTouchSprite = F.none<Sprite>();

        // Splits the z angle into 90-degree quadrants centred on 0, 90, 180 and 270; angles of 315
        // and above match no branch and stay quadrant 0, so 350 and 10 are both upright.
        int currentQuadrant = 0;
        if (rot < 45) {
          currentQuadrant = 0;
        }
        else if (rot < 135) {
          currentQuadrant = 1;
        }
        else if (rot < 225) {
          currentQuadrant = 2;
        }
        else if (rot < 315) {
          currentQuadrant = 3;
        }

        var airborn = _wheelsInAir.value;
        if (airborn) {
          framesOnGround = 0;
        }
        else {
          framesOnGround++;
          // A head hit within the last two updates adds three extra frames, so landing on the head
          // clears flip progress after fewer updates.
          if (framesSinceHeadCollision <= 2) {
            framesOnGround += 3;
          }
        }

        // Airborne rot climbing 10, 100, 190, 280, 5 gives quadrants 0, 1, 2, 3, 0: quadrant 1
        // sets backflipStarted and returning to 0 from 3 counts a backflip. Falling 350, 300, 200,
        // 100, 20 gives 0, 3, 2, 1, 0 and counts a frontflip, because the previous quadrant is 1.
        if (airborn) {
          if (currentQuadrant == 1) {
            backflipStarted = true;
          }
          if (currentQuadrant == 3) {
            frontflipStarted = true;
          }
          if (currentQuadrant == 0) {
            if (previousQuadrant == 3 && backflipStarted) {
              _backflips.value++;
              _flipPerformed.push(F.t(true, 1));
            }
            if (previousQuadrant == 1 && frontflipStarted) {
              _frontflips.value++;
              _flipPerformed.push(F.t(false, 1));
            }
            backflipStarted = false;
            frontflipStarted = false;
          }
        }
        else
        {
          // Flip progress survives short ground contacts and is dropped only after more than 20
          // grounded updates.
          if (framesOnGround > 20) {
            previousQuadrant = -1;
            backflipStarted = false;
            frontflipStarted = false;
          }
        }

        // A wheel counts as touching if it collided within the last three updates.
        var leftTouching = framesSinceWheelLeftCollision <= 3;
        var rightTouching = framesSinceWheelRightCollision <= 3;
        var currentWheelie = WheelieState.NONE;
        // Exactly one wheel touching, with no head hit in the last update, is a wheelie: left only
        // is BACK, right only is FRONT. The start time is taken only on the update where the
        // one-wheel contact begins after NONE.
        if (leftTouching ^ rightTouching && framesSinceHeadCollision > 1) {
          currentWheelie = leftTouching ? WheelieState.BACK : WheelieState.FRONT;
          if (previousWheelie == WheelieState.NONE) {
            wheelieStart = Time.time;
          }
        }
        previousQuadrant = currentQuadrant;
        previousWheelie = currentWheelie;
        // The state is published only after the one-wheel contact has lasted over 1.5 seconds; for
        // example, one wheel down from 10.0s publishes at the first update after 11.5s.
        if (currentWheelie != WheelieState.NONE && (Time.time - wheelieStart) > 1.5F) {
          _wheelieState.value = currentWheelie;
        }
        else {
          _wheelieState.value = WheelieState.NONE;
        }

        // Counters age here, after every read, so a collision reported since the last update is
        // seen as zero frames old.
        framesSinceWheelLeftCollision++;
        framesSinceWheelRightCollision++;
        framesSinceHeadCollision++;

        lastWheelCollision++;
      }
    }

    /// <summary>
    /// Called from both wheel handlers, so a later collision in the same update overwrites the
    /// stored sprite; objects without a SpriteRenderer or sprite are ignored.
    /// </summary>
    private void onWheelTouch(Collision2D col) {
      if (!col.gameObject) return;
      var r = col.gameObject.GetComponent<SpriteRenderer>();
      if (!r) return;
      if (!r.sprite) return;

      wheelTouchSprite = r.sprite.some();
    }

    #endregion

    /// <summary>
    /// Zeroes each wheel's local position after the base reset, putting the wheels back at their
    /// parent's origin.
    /// </summary>
    public override void resetState() {
      base.resetState();
      resetWheelPosition(leftWheel);
      resetWheelPosition(rightWheel);
    }

    static void resetWheelPosition(Rigidbody2D wheel) {
      wheel.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Fed by the joined stream of both wheels, so contact on either wheel marks the wheels as
    /// grounded.
    /// </summary>
    private void onWheelCollision(Collision2D c) => lastWheelCollision = 0;

    /// <summary>
    /// Contacts with the Body, Wheel or Biker_Cage layers are ignored so the bike's own parts don't
    /// count as head hits; any other contact zeroes the head counter and emits headHit.
    /// </summary>
    private void onHeadCollision(Collision2D c) {
      if (!c.gameObject) return;
      var layer = c.gameObject.layer;
      if (
        layer == (int) unity_setting_handles.Layers.Body
        || layer == (int) unity_setting_handles.Layers.Wheel
        || layer == (int) unity_setting_handles.Layers.Biker_Cage
      ) return;
      framesSinceHeadCollision = 0;
      _headHit.push(F.unit);
    }

    /// <summary>
    /// Subclass hook called each physics update before flip and wheelie tracking, with this
    /// update's wheelsInAir already computed.
    /// </summary>
    protected virtual void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) { }

    public override void init(
      bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData
    ) {
      // The base init runs first; then a Collision2DObs is added to each wheel if missing, and its
      // enter/stay stream is subscribed.
      base.init(realPlayer, startingHealth, carInitData);
      var leftWheelCollisions = leftWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay;
      var rightWheelCollisions = rightWheel.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay;
      leftWheelCollisions.subscribe(gameObject, onLeftWheelCollision);
      rightWheelCollisions.subscribe(gameObject, onRightWheelCollision);
      leftWheelCollisions.join(rightWheelCollisions).subscribe(gameObject, onWheelCollision);
      // The head stream is only subscribed for motorcycles, so for other cars no contact ever
      // zeroes framesSinceHeadCollision.
      if (isMotorcycle)
        bikerHead.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay.subscribe(gameObject, onHeadCollision);
      wheelieState.subscribe(gameObject, onWheelieIn);
    }

    #region Wheel positions locking

    public void lockWheelPositions(bool locked) { _wheelPositionsLocked = locked; }

    #endregion

    #region Physics layer setting

    void setPhysics(bool enabled, UnityLayer carLayer, UnityLayer wheelLayer) {
      body.gameObject.layer = (int) carLayer;
      leftWheel.gameObject.layer = rightWheel.gameObject.layer = (int) wheelLayer;

      // Puts the body and both wheels on the given layers; disabling makes all three kinematic, so
      // physics forces no longer move them.
      body.isKinematic = leftWheel.isKinematic = rightWheel.isKinematic = !enabled;
    }

    public void enablePhysics(UnityLayer carLayer, UnityLayer wheelLayer) => setPhysics(true, carLayer, wheelLayer);

    public void disablePhysics() =>
      setPhysics(false, unity_setting_handles.Layers.No_Collisions, unity_setting_handles.Layers.No_Collisions);

    #endregion
    
    public Rigidbody2D leftWheel => _leftWheel;
    public Rigidbody2D rightWheel => _rightWheel;

    /// <summary>
    /// Each wheel resets its own counter for wheelie detection and forwards the collision to the
    /// inherited _collisionEnterStays stream.
    /// </summary>
    private void onLeftWheelCollision(Collision2D c) {
      onWheelTouch(c);
      framesSinceWheelLeftCollision = 0;
      _collisionEnterStays.push(c);
    }

    private void onRightWheelCollision(Collision2D c) {
      onWheelTouch(c);
      framesSinceWheelRightCollision = 0;
      _collisionEnterStays.push(c);
    }

    public UnityOptionMotoCharacterSlots motoCharacterSlots => _motoCharacterSlots;

    /// <summary>
    /// Transforms used as attachment points for the rider's body parts.
    /// </summary>
    [Serializable]
    public class MotoCharacterSlotsBinding {
      [UnityEngine.SerializeField, NotNull] private Transform _head;
      [UnityEngine.SerializeField, NotNull] private Transform _upperLeg;
      [UnityEngine.SerializeField, NotNull] private Transform _lowerLeg;
      [UnityEngine.SerializeField, NotNull] private Transform _upperArm;
      [UnityEngine.SerializeField, NotNull] private Transform _lowerArm;
      [UnityEngine.SerializeField, NotNull] private Transform _body;

      /// <summary>
      /// Reparents each part of the binding under the matching slot of the slots argument, not this
      /// instance, and centres it there.
      /// </summary>
      public void init(MotoCharacterSlotsBinding slots, MotoCharacterBinding binding) {
        initSlot(binding.head, slots.head);
        initSlot(binding.upperLeg, slots.upperLeg);
        initSlot(binding.lowerLeg, slots.lowerLeg);
        initSlot(binding.upperArm, slots.upperArm);
        initSlot(binding.lowerArm, slots.lowerArm);
        initSlot(binding.body, slots.body);
      }

      static void initSlot(Transform child, Transform parent) {
        child.parent = parent;
        child.localPosition = Vector3.zero;
      }

      public Transform head { get { return _head; } }
      public Transform upperLeg { get { return _upperLeg; } }
      public Transform lowerLeg { get { return _lowerLeg; } }
      public Transform upperArm { get { return _upperArm; } }
      public Transform lowerArm { get { return _lowerArm; } }
      public Transform body { get { return _body; } }
    }

    /// <summary>
    /// Non-generic subclass so the generic option can be stored as a serialized field.
    /// </summary>
    [Serializable]
    public class UnityOptionMotoCharacterSlots
    : UnityOption<MotoCharacterSlotsBinding> { }
  }
}
