/*
 * Tracks health for a hittable object. Start fills currentHealth from hitPoints. Each hit
 * subtracts damage and fires onHit, and when health falls to about zero the object is marked dead
 * and onDestroy fires once.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Transformers {
  public class Target : MonoBehaviour, IMB_Start {
      /// <summary>
      /// Float tolerance, so health that ends as a tiny positive remainder still counts as zero.
      /// </summary>
      const float EPS = 0.00001f;

      protected float currentHealth { get; private set; }

      [SerializeField] protected int hitPoints = 1;

      [SerializeField] bool callOnHitEvenIfDead = true;
      [SerializeField] [NotNull] [CreateDerived] CodeEvent[] onHit = CodeEvent.empty;
      [SerializeField] [NotNull] [CreateDerived] CodeEvent[] onDestroy = CodeEvent.empty;

      bool dead;

      public void Start() {
        currentHealth = hitPoints;
      }

      [PublicAPI]
      public void hit() => hit(1.0f);

      [PublicAPI]
      public void hit(float damage) {
        // After death onHit can still fire, but health no longer drops and onDestroy cannot fire
        // again. Example: with hitPoints 2, two hit() calls leave 1 and then 0, and the second
        // call fires onDestroy.
        if (dead && callOnHitEvenIfDead) onHit.invoke();
        if (!dead) {
          currentHealth -= damage;
          onHit.invoke();
          if (currentHealth <= Target.EPS) {
            dead = true;
            onDestroy.invoke();
          }
        }
      }
  }
}
