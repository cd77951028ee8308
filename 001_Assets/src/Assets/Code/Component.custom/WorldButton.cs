/*
 * Drives one world-select button for a WorldModel. Init styles the labels and gives the mask and a
 * per-button copy of the car material the same _Stencil value, worldNumber. It hooks into the
 * MonoBehaviour's enable, disable and update callbacks through delegates. While the world is
 * unlocked, the inner element bobs on a looping tween. While it is locked, the lock and effects
 * are shown and a state machine keeps spawning a random car from the world, which drives from
 * carStartPos to carEndPos. A one-second tick rebuilds the display when the timed-unlock state
 * changes and updates the countdown text while a temporary unlock is running.
 */
using System;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using unity_setting_handles;

namespace Assets.Code {
  public class WorldButton : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    [SerializeField] Text label, unlockLabel;
    [SerializeField] Image background, lockImage;
    [SerializeField] GameObject effects;
    [SerializeField] RectTransform innerElement;
    [SerializeField] GameObject timer;
    [SerializeField] Image clockBack;
    [SerializeField] Text timeText;
    [SerializeField] Renderer mask;
    [SerializeField] Transform carStartPos, carEndPos;
    [SerializeField] Material carMaterial;
    [SerializeField] float carAnimationDuration;
    [SerializeField] float carAnimationDelay;
    [SerializeField] float carScale = 15;
    [SerializeField] float maskScaleX = 30;
    
    /// <summary>
    /// Init is not a MonoBehaviour, so it adds its handlers to these delegates; without an Init
    /// they stay null and the callbacks do nothing.
    /// </summary>
    Action onEnable, onDisable, onUpdate;
    public void OnEnable() { onEnable?.Invoke(); }
    public void OnDisable() { onDisable?.Invoke(); }
    public void Update() { onUpdate?.Invoke(); }

    /// <summary>
    /// The states cycle WaitForNext → CreateCar → Animating → WaitForNext; Disabled stops the cycle
    /// while the world is unlocked.
    /// </summary>
    enum AnimationState : byte {
      Disabled,
      CreateCar,
      Animating,
      WaitForNext
    }

    public class Init {
      public readonly com.beltelor.TLPLib.Reactive.IObservable<Unit> onClick;
      private readonly WorldButton backing;
      private readonly WorldModel world;
      private readonly int worldNumber;
      private readonly CarMaterialFactory carMaterialFactory;
      private readonly Tweener tween;
      private readonly Material carMaterial;
      private AnimationState animationState = AnimationState.Disabled;
      private CarSprites car;
      /// <summary>
      /// Time.time at which the current state ends; for Animating it is also used to work back to
      /// the start time.
      /// </summary>
      private float nextStateTime;
      private float moveDuration;
      private bool activeTimer;
      private Rng rng;

      public Init(
        WorldButton backing, WorldModel world, int worldNumber,
        CarMaterialFactory carMaterialFactory
      ) {
        this.backing = backing; this.world = world; this.worldNumber = worldNumber;
        this.carMaterialFactory = carMaterialFactory;
        onClick = backing.background.uiClick();
        // The tween is created paused and reused; it is only played in onEnable when the world is
        // unlocked.
        tween = createWorldBounceAnimation(backing.innerElement).Pause();
        rng = Rng.now;
        var textStyle = world.binding.worldButtonTextStyle;
        textStyle.applyStyle(backing.label);
        textStyle.applyStyle(backing.unlockLabel);
        backing.label.text = world.binding.iapData.defaultLanguageListing.title;
        backing.background.sprite = world.binding.worldButton;
        textStyle.applyStyle(backing.clockBack);
        textStyle.applyStyle(backing.timeText);
        // Reading Renderer.material gives this renderer its own material instance, so setting the
        // stencil here does not change other buttons.
        backing.mask.material.SetInt("_Stencil", worldNumber);
        // Copying the serialized material keeps the shared asset unchanged and gives this button's
        // cars the same stencil value as its mask.
        carMaterial = new Material(backing.carMaterial);
        carMaterial.SetInt("_Stencil", worldNumber);

        backing.onEnable += onEnable;
        backing.onDisable += onDisable;
        backing.onUpdate += updateAnimationState;
      }

      /// <summary>
      /// Moves local Y to 50 over one second, then back, looping forever.
      /// </summary>
      public static Tweener createWorldBounceAnimation(Transform transform) =>
        transform.DOLocalMoveY(50, 1).SetLoops(-1, LoopType.Yoyo);

      void onEnable() {
        // For a sliced sprite, the mask is fitted to the area between the left and right borders.
        // Example: a 400x100 sprite in a 300x80 inner element gives width = min(4·80, 300) = 300.
        // Borders x=40 and z=20 give posX = 20/2/400·300 = 7.5 and scaleX = 1 − 60/400 = 0.85, so
        // with maskScaleX 30 the mask's x scale is 300/30·0.85 = 8.5.
        if (backing.background.hasBorder) {
          var sprite = backing.background.sprite;
          var width = Mathf.Clamp(
            sprite.rect.width / sprite.rect.height * backing.innerElement.rect.height,
            0, backing.innerElement.rect.width
          );
          var posX = (sprite.border.x - sprite.border.z) / 2f / sprite.rect.width * width;
          backing.mask.transform.localPosition = new Vector3(
            posX, backing.mask.transform.localPosition.y, backing.mask.transform.localPosition.z
          );

          var scaleX = 1 - (sprite.border.x + sprite.border.z) / sprite.rect.width;
          backing.mask.transform.localScale = new Vector3(
            width / backing.maskScaleX * scaleX, backing.mask.transform.localScale.y, backing.mask.transform.localScale.z
          );
        }

        refreshGameObjects();
        bool isUnlocked = world.isUnlocked || world.isUnlockedTimed;
        if (isUnlocked) {
          // Starting at a random point in the loop keeps several buttons from bobbing in step.
          tween.Goto(UnityEngine.Random.value);
          tween.Play();
        }

        // tick runs once a second for as long as this is tied to backing.
        ASync.EveryXSeconds(1, backing, () => {
          tick();
          return true;
        });
      }

      void onDisable() {
        disableBouncingWorldAnimation();
        destroyOld();
      }

      void disableBouncingWorldAnimation() {
        // Rewind moves the element back to the tween's start position before pausing.
        tween.Rewind();
        tween.Pause();
      }

      void destroyOld() {
        if (car) {
          UnityEngine.Object.Destroy(car.gameObject);
          car = null;
        }
      }

      void setTimerText() {
        // Seconds left are rounded up and split into days, hours, minutes and seconds. Only the
        // largest unit is shown once there is an hour or more. Example: 3725 s gives "1 h", while
        // 125 s gives "2:05".
        int timeLeft = Mathf.CeilToInt((float) world.tempUnlockTime - Time.time);

        var sec = timeLeft % 60;
        timeLeft /= 60;
        var min = timeLeft % 60;
        timeLeft /= 60;
        var hour = timeLeft % 24;
        timeLeft /= 24;
        var days = timeLeft;

        string dhms;
        if (days > 0) dhms = days + " d";
        else if (hour > 0) dhms = hour + " h";
        else dhms = $"{min}:{sec:D2}";
        
        backing.timeText.text = dhms;
      }

      void tick() {
        // When the world's timed-unlock flag no longer matches the shown timer state, the objects
        // are rebuilt before any countdown is drawn.
        if (activeTimer != world.isUnlockedTimed) refreshGameObjects();
        if (!activeTimer) return;
        setTimerText();
      }

      void refreshGameObjects() {
        destroyOld();
        // The timer is only shown for a temporary unlock, not a permanent one.
        activeTimer = world.isUnlockedTimed && !world.isUnlocked;

        backing.timer.SetActive(activeTimer);
        var isUnlocked = world.isUnlocked || world.isUnlockedTimed;
        backing.effects.SetActive(!isUnlocked);
        backing.unlockLabel.gameObject.SetActive(!isUnlocked);
        // An unlocked world shows the play icon and stops the car cycle; the existing car was
        // already destroyed above.
        if (isUnlocked) {
          backing.lockImage.sprite = world.binding.worldSelectPlayIcon;
          backing.background.color = Color.white;
          animationState = AnimationState.Disabled;
          return;
        }
        
        disableBouncingWorldAnimation();
        backing.lockImage.sprite = world.binding.lockIcon;
        foreach (var image in backing.effects.GetComponentsInChildren<Image>(true))
          image.color = world.binding.worldButtonLockEffectColor;

        // Odd-numbered worlds wait half a cycle before their first car, so neighbouring buttons
        // alternate. Example: with a delay of 2 and a duration of 4, world 3 waits 3 s and world 2
        // starts at once.
        animationState = AnimationState.WaitForNext;
        nextStateTime = Time.time +
                        (worldNumber % 2 * (backing.carAnimationDelay + backing.carAnimationDuration) / 2);
      }

      void updateAnimationState() {
        if (animationState == AnimationState.Disabled) return;
        switch (animationState) {
          case AnimationState.CreateCar:
            // rng is passed by ref so each pick advances it.
            var carTemplate = world.binding.cars.random(ref rng);
            car = Instantiate(carTemplate.sprites);

            car.spawnCarParts(new CarSprites.LoaderArgs(
              car.defaultCarParts(), F.some<UnityLayer>(Layers.UI), carMaterialFactory
            ));
            // The car is parented next to the mask, placed at the start point in world space and
            // given a uniform scale.
            car.transform.SetParent(backing.mask.transform.parent);
            car.transform.position = backing.carStartPos.position;
            car.transform.localScale = Vector3.one * backing.carScale;
            car.initWorldSelect();

            var sprites = car.GetComponentsInChildren<SpriteRenderer>(true);
            // Every sprite uses the stencilled car material so it is drawn against this button's
            // mask.
            foreach (var sprite in sprites) sprite.material = carMaterial;

            var particles = car.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles) {
              var emission = particle.emission;
              emission.enabled = false;
            }
            
            // If the car has any MeshRenderer children, it is deactivated, but it still runs
            // through the Animating timing invisibly.
            var numberObj = car.GetComponentsInChildren<MeshRenderer>();
            if (numberObj.Length != 0) {
              car.gameObject.SetActive(false);
            }

            moveDuration = backing.carAnimationDuration;
            nextStateTime = Time.time + moveDuration;
            animationState = AnimationState.Animating;
            break;
          case AnimationState.Animating:
            if (!car) return;
            // Fraction of the drive done, which Lerp clamps to 0..1. Example: a duration of 4
            // started at time 10 gives 0.25 at time 11.
            float startTime = nextStateTime - moveDuration;
            float journeyFraction = (Time.time - startTime) / moveDuration;
            car.transform.position = Vector3.Lerp(
              backing.carStartPos.position, backing.carEndPos.position, journeyFraction
            );

            // Wheel spin per frame is −700/moveDuration degrees per second times deltaTime, so
            // shorter drives spin the wheels faster.
            car.rotateWheels(Time.deltaTime * -700f / moveDuration);
            car.inMenuUpdate();

            // Once the drive time has passed, the car is destroyed and the next one waits
            // carAnimationDelay.
            if (Time.time > nextStateTime) {
              destroyOld();
              
              animationState = AnimationState.WaitForNext;
              nextStateTime = Time.time + backing.carAnimationDelay;
            }

            break;
          case AnimationState.WaitForNext:
            if (Time.time > nextStateTime) animationState = AnimationState.CreateCar;
            break;
        }
      }
    }
  }
}
