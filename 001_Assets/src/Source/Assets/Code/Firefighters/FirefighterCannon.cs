/*
 * Aims a cannon at fire-tagged colliders that enter the trigger on a given body. While it is
 * enabled, it damages the targeted fire every physics step. init must be called first: it wires
 * trigger enter and exit to a list of candidate colliders and starts with the cannon off.
 * refreshColliders picks the earliest remaining candidate whenever the current target is gone.
 * enableCannon switches the water particles and the looping sound together. FixedUpdate does
 * nothing until init has set the body.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Firefighters {
  class FirefighterCannon : MonoBehaviour, IMB_Start, IMB_FixedUpdate {
    public ParticleSystem waterParticles;
    public modules.module_sounds.ContinuousSoundPlayer sound;

    Rigidbody2D body;
    /// <summary>
    /// This list is created in init. It holds fire colliders currently inside the body's trigger,
    /// in the order they entered.
    /// </summary>
    List<Collider2D> activeColliders;
    ParticleSystem.EmissionModule emission;
    bool rotateToTarget;

    bool hasTarget { get; set; }
    public Collider2D activeTarget { get; private set; }
    bool cannonEnabled { get; set; }

    public void Start() {
      if (!sound) {
        sound = GetComponent<modules.module_sounds.ContinuousSoundPlayer>();
      }
    }

    public void init(Rigidbody2D body, bool rotateToTarget = true) {
      this.rotateToTarget = rotateToTarget;
      this.body = body;

      if (waterParticles) {
        // The emission module is cached so enableCannon can toggle emission without fetching it
        // again.
        emission = waterParticles.emission;
      }
      
      activeColliders = new List<Collider2D>();

      // The trigger components are added to the body's object if missing. The subscriptions are
      // tied to this cannon's game object.
      body.gameObject.EnsureComponent<TriggerEnter2D>().triggerEnter
        .filter(filter)
        .subscribe(gameObject, c => {
          activeColliders.Add(c);
          refreshColliders();
        });

      body.gameObject.EnsureComponent<TriggerExit2D>().triggerExit
        .filter(filter)
        .subscribe(gameObject, c => {
          // Exits of colliders that were never recorded are ignored.
          if (activeColliders.Contains(c)) {
            activeColliders.Remove(c);
            refreshColliders();
          }
        });

      enableCannon(false);
    }

    void refreshColliders() {
      // The current target is kept while it is still listed, so new fires entering do not steal
      // aim from it.
      if (activeTarget == null || !activeColliders.Contains(activeTarget)) {
        if (activeColliders.Contains(activeTarget)) {
          activeColliders.Remove(activeTarget);
        }
        activeTarget = null;
        hasTarget = false;
        if (activeColliders.Count > 0) {
          // First gives the earliest-entered collider still in the list.
          activeTarget = activeColliders.First();
          hasTarget = true;
        }
      }
    }

    bool filter(Collider2D collider) {
      return collider.CompareTag(unity_setting_handles.Tags.fire);
    }

    public void enableCannon(bool enable) {
      if (waterParticles) {
        emission.enabled = enable;
      }
      cannonEnabled = enable;
      if (sound) {
        if (enable) {
          sound.play();
        } else {
          sound.stop();
        }
      }
    }

    public void FixedUpdate() {
      if (!body) return;
      // With no target, the aim defaults to the body's own angle plus 10 degrees.
      var rotTarget = body.transform.rotation.eulerAngles.z + 10;

      if (hasTarget) {
        // A destroyed target or a disabled collider is dropped. FirefighterFire disables its
        // triggers once extinguished, so the cannon then moves to the next fire.
        if (!activeTarget || !activeTarget.enabled) {
          if (activeColliders.Contains(activeTarget)) {
            activeColliders.Remove(activeTarget);
          }
          activeTarget = null;
          hasTarget = false;
          refreshColliders();
        }

        if (activeTarget) {

          var targetPos = activeTarget.transform.position;
          var dir = targetPos - transform.position;
          // The aim is raised by 20% of the distance. For example, dir (10, 0) becomes (10, 2),
          // which aims about 11.3 degrees up.
          dir.y += dir.magnitude * 0.2f;
          rotTarget = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

          if (cannonEnabled) {
            foreach (var firefighterFire in F.opt(activeTarget.GetComponent<FirefighterFire>())) {
              // Damage equals the step time, so a fire whose hp is lifeTime seconds needs that
              // many seconds of continuous spraying.
              firefighterFire.takeDamage(Time.fixedDeltaTime);
            }
          }
        }
      }

      if (rotateToTarget) {
        // With t = fixedDeltaTime * 10, a 0.02 s step turns the cannon 20% of the remaining angle
        // per step.
        transform.rotation = Quaternion.Slerp(
          transform.rotation,
          Quaternion.Euler(0, 0, rotTarget),
          Time.fixedDeltaTime * 10
        );
      }
    }
  }
}
