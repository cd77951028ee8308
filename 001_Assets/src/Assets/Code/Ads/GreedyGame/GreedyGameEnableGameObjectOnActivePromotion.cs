using com.beltelor.TLPLib.Data;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  /// <summary>
  /// An object of a level that is there only while a promotion runs: the game sets each enabled one active or not
  /// when a level loads (<see cref="instances"/>).
  /// </summary>
  public class GreedyGameEnableGameObjectOnActivePromotion : MonoBehaviour {
    public static readonly ActiveInstanceTracker<GreedyGameEnableGameObjectOnActivePromotion> instances =
      new ActiveInstanceTracker<GreedyGameEnableGameObjectOnActivePromotion>();

    void OnEnable() => instances.onEnable(this);
    void OnDisable() => instances.onDisable(this);

    public void setActive(bool active) => gameObject.SetActive(active);
  }
}
