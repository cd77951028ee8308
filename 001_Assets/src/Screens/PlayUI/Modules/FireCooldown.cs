using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.dispose;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI.Modules {
  /// <summary>
  /// A fire button's cooldown: ready at first; after each shot the button's image fills up again over the shot's
  /// cooldown, and it is ready once full.
  /// </summary>
  public class FireCooldown {
    float shotAt, readyAt;

    float done => Time.time >= readyAt ? 1 : Mathf.InverseLerp(shotAt, readyAt, Time.time);

    public FireCooldown(MonoBehaviour behaviour, Image image, IDisposableTracker tracker) =>
      tracker.track(ASync.EveryFrame(behaviour, () => {
        image.fillAmount = done;
        return true;
      }));

    /// <summary>When ready, starts a cooldown of the given seconds; whether it was ready.</summary>
    public bool tryShoot(float cooldownSeconds) {
      if (done < 1) return false;
      shotAt = Time.time;
      readyAt = shotAt + cooldownSeconds;
      return true;
    }
  }
}
