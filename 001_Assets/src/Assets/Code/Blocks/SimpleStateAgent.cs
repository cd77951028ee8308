/*
 * Drives a Spine-animated 2D agent through a random idle and walk loop, with hit and death states
 * triggered from outside. stateController acts on the current state. animationTransition schedules
 * a delayed callback that picks a new random state, applies its animation and calls
 * stateController again, so each state schedules the next. stop, die and hit dispose the pending
 * transition and the walking coroutine before anything new starts.
 */
using System;
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using Spine.Unity;
using UnityEngine;

namespace Code.Blocks {
  public class SimpleStateAgent : MonoBehaviour, IMB_Start, IMB_OnDisable {
    /// <summary>
    /// Shared by every agent, and each draw passes it by ref so the advanced generator is written
    /// back.
    /// </summary>
    static Rng rng = Rng.now;
    
    enum State : byte { Idle, Walking, Die, Hit }
    [Serializable]
    struct StateAnimation {
      public State state;
      public string name;
      public float timeScale;
    }

    [SerializeField] [NotNull] Rigidbody2D body;
    [SerializeField] [NotNull] SkeletonAnimation spineAnimation;
    [SerializeField] FRange stateTime = new FRange(1, 5);
    [SerializeField] float moveSpeed = 10;
    [SerializeField] float hitDuration = .5f;
    [SerializeField] StateAnimation[] stateAnimations;

    [Inspect, ReadOnly] State _state = State.Idle;
    IDisposable _transition = F.emptyDisposable;
    Option<UnityEngine.Coroutine> maybeWalking = Option<UnityEngine.Coroutine>.None;
    public void Start() => stateController();
    
    [UsedImplicitly]
    public void stop() {
      _transition.Dispose();
      foreach (var animator in maybeWalking) StopCoroutine(animator);
    }

    [UsedImplicitly]
    public void resume() => stateController();

    [UsedImplicitly]
    public void die() {
      stop();
      _state = State.Die;
      stateController();
    }


    [UsedImplicitly]
    public void hit() {
      stop();
      _state = State.Hit;
      stateController();
    }
    
    void stateController() {
      // Drawn from stateTime on every call, though only Idle and Walking use it; Hit waits
      // hitDuration instead.
      var rngTime = rng.nextFloatInRange(stateTime, ref rng);
      switch (_state) {
        case State.Idle:
          animationTransition(rngTime);
          break;
        case State.Walking:
          walk(getRandomDirection());
          animationTransition(rngTime);
          break;
        // Die schedules no transition, so the agent stays in Die, and resume only replays the
        // death animation.
        case State.Die:
          handleAnimation();
          break;
        case State.Hit:
          handleAnimation();
          animationTransition(hitDuration);
          break;
        default:
          Log.d.error("No such state exists");
          break;
      }
    }
    
    void animationTransition(float duration) {
      _transition.Dispose();
      _transition = ASync.WithDelay(duration, () => {
        _state =  getRandomState();
        handleAnimation();
        stateController();
      }, this);
    }
   
    /// <summary>
    /// Every entry matching the current state is applied, so with duplicates the last one wins.
    /// With no match, the animation is left unchanged.
    /// </summary>
    void handleAnimation() {
      foreach (var stateAnimation in stateAnimations) {
        if (stateAnimation.state != _state) continue;
        spineAnimation.AnimationName = stateAnimation.name;
        spineAnimation.timeScale = stateAnimation.timeScale;
      }
    }

    /// <summary>
    /// Random transitions only produce Idle or Walking; Die and Hit are entered only through die
    /// and hit.
    /// </summary>
    static State getRandomState() => rng.nextBool(ref rng) ? State.Idle : State.Walking;

    static Vector2 getRandomDirection() => rng.nextBool(ref rng) ? Vector2.left : Vector2.right;

    void walk(Vector2 direction) {
      foreach (var walkingCoroutine in maybeWalking) StopCoroutine(walkingCoroutine);
      maybeWalking = StartCoroutine(walking(direction)).some();
      
      // Left keeps the default rotation, and right spins the skeleton 180 degrees around Y to
      // mirror it.
      if (direction == Vector2.left) {
        spineAnimation.transform.rotation = Quaternion.Euler(0, 0, 0);
      }
      else if (direction == Vector2.right) {
        spineAnimation.transform.rotation = Quaternion.Euler(0, 180, 0);
      }
    }
    
    System.Collections.IEnumerator walking(Vector2 direction) {
      while (_state == State.Walking) {
        body.velocity = body.velocity.withX(moveSpeed * direction.x);
        yield return null;
      }
      // Runs once the state leaves Walking, so switching to Idle halts horizontal movement.
      body.velocity = body.velocity.withX(0);
    }

    public void OnDisable() => stop();
  }
}
