// Replacement of the framework's car helpers on bodies: braking a car's body to a stop.
using System.Collections;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Components.Cars {
  public static class Rigidbody2DExts {
    /// <summary>A coroutine that slows the body evenly, each physics step, from its speed now to a stop after
    /// <paramref name="duration"/> seconds.</summary>
    public static IEnumerator breakRoutineV2(this Rigidbody2D body, float duration) {
      var startVelocity = body.velocity;
      var startAngularVelocity = body.angularVelocity;
      for (var elapsed = 0f; elapsed < duration;) {
        yield return new WaitForFixedUpdate();
        if (!body) yield break;
        elapsed += Time.fixedDeltaTime;
        var left = Mathf.Clamp01(1 - elapsed / duration);
        body.velocity = startVelocity * left;
        body.angularVelocity = startAngularVelocity * left;
      }
    }
  }
}
