/*
 * Rotates a needle from targetPercentage, averaged over a ring buffer of recent frames, and adds a
 * random twitch near the top of the range.
 */
using System;
using System.Linq;
using AdvancedInspector;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions.unity_extensions;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.UI {
  public class SpeedometerBinding : MonoBehaviour, IMB_Awake, IMB_Update {
    [SerializeField] float zRotationMin = 135, zRotationMax = -135;
    [SerializeField] float twitchOverPercentage = .95f, twitchAngleMax = 5f;
    [SerializeField, NotNull] Transform arrow;

    [SerializeField, Range(1, 1000), Help(HelpType.Information,
      "Over how many frames should target percentage be averaged.\n\n" +
      "Setting this to 1 turns averaging off, while increasing it smooths out arrow movement"
    )]
    int averageOverFrames = 30;

    [NonSerialized, AdvancedInspector.Inspect]
    public float targetPercentage;

    float[] framePercentages;
    int currentFrame;

    public void Awake() {
      // The buffer size is fixed at Awake and starts all zeros, so the needle climbs from zero
      // over the first averageOverFrames frames.
      framePercentages = new float[averageOverFrames];
    }

    public void Update() {
      var percentage = calculateAverage();

      // At or above twitchOverPercentage, up to twitchAngleMax degrees are taken off at random
      // every frame.
      var twitchMod = percentage >= twitchOverPercentage ? Random.Range(0, twitchAngleMax) : 0;

      // Mathf.Lerp clamps the percentage to 0..1; 0.5 with the defaults gives 135 + (-135 - 135) *
      // 0.5 = 0 degrees.
      var rotation =
        Mathf.Lerp(zRotationMin, zRotationMax, percentage) - 
        twitchMod;

      arrow.localEulerAngles = new Vector3(0, 0, rotation);
    }

    float calculateAverage() {
      // The index wraps modulo the buffer size, overwriting the oldest frame.
      currentFrame = (currentFrame + 1) % averageOverFrames;
      framePercentages[currentFrame] = targetPercentage;
      return framePercentages.Average();
    }
  }
}
