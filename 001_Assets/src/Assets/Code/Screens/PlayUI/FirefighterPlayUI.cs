/*
 * Adds firefighter controls to the standard play screen. A water button, shown only when the car
 * has a child cannon, turns that cannon on while held and off on release. A monkey button spawns a
 * random monkey prefab near the car, but only while the cannon has an active target and the spawn
 * delay has passed. A per-frame check fires monkeyOn or monkeyOff whenever that target state
 * flips.
 */
using System;
using Assets.Code.Firefighters;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Screens.PlayUI {
  public class FirefighterPlayUI : StandardPlayUI {
    public new class Init : StandardPlayUI.Init {
      readonly FirefighterPlayUI backing;
      /// <summary>
      /// Starts at -1, so the first click compares against -1 plus the delay; with the default
      /// delay of 1 that is 0, which any Time.time passes.
      /// </summary>
      float lastSpawnTime = -1f;
      /// <summary>
      /// Starts true, so if the first frame sees no target, monkeyOff fires once; if it sees a
      /// target, nothing fires.
      /// </summary>
      bool previousActive = true;

      public Init(
        FirefighterPlayUI backing, StandardPlayUIParameters parameters
      ) : base(backing, parameters) {
        this.backing = backing;
        var car = parameters.car;
        var cannonOpt = F.opt(car.GetComponentInChildren<FirefighterCannon>());
        backing.water.gameObject.SetActive(cannonOpt.isSome);

        foreach (var cannon in cannonOpt) {
          cannon.init(car.body, true);
          var waterButton = new PlayUIButton(
            backing,
            new[] { backing.water.gameObject },
            new[] { InputController.playerActions.x },
            isActive: () => actionsActive.value
          );

          waterButton.onUp.subscribe(backing.gameObject, _ => { cannon.enableCannon(false); });
          waterButton.onDown.subscribe(backing.gameObject, _ => { cannon.enableCannon(true); });
        }
    
        // Without a child cannon, one is ensured on the car body and inited with false, so the
        // monkey button still has an activeTarget to check.
        var cannonForMonkey = cannonOpt.getOrElse(() => {
          var newCannon = car.body.gameObject.EnsureComponent<FirefighterCannon>();
          newCannon.init(car.body, false);
          return newCannon;
        });
        var monkeyButton = new PlayUIButton(
          backing,
          new[] { backing.monkey.gameObject },
          new[] { InputController.playerActions.y },
          isActive: () => actionsActive.value
        );
        monkeyButton.onClick.subscribe(backing.gameObject, _ => {
          if (!cannonForMonkey.activeTarget) return;
          if (Time.time < lastSpawnTime + backing.monkeySpawnDelay) return;

          lastSpawnTime = Time.time;
          var spawnPosition = car.body.transform.position + backing.mokeySpawnOffset;
          UnityEngine.Object.Instantiate(backing.monkeys.random().get, spawnPosition, Quaternion.identity);
        });

        // Returning true asks for another run next frame, so the target state is polled every
        // frame.
        ASync.EveryFrame(backing, () => {
          setMonkeyActive(cannonForMonkey.activeTarget);
          return true;
        });
      }

      void setMonkeyActive(bool active) {
        // Events fire only on a change, once per transition.
        if (active == previousActive) return;

        previousActive = active;

        if (active) {
          backing.monkeyOn.Invoke();
        } else {
          backing.monkeyOff.Invoke();
        }
      }
    }
    
    
    [SerializeField] Vector3 mokeySpawnOffset;
    [SerializeField] float monkeySpawnDelay = 1f;
    [SerializeField, NotNull] GameObject[] monkeys;
    [SerializeField, NotNull] UIClickForwarder monkey;
    [SerializeField, NotNull] UIClickForwarder water;
    [SerializeField, NotNull] UnityEvent monkeyOn;
    [SerializeField, NotNull] UnityEvent monkeyOff;
  }
}
