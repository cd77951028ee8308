using com.beltelor.TLPLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code {
  /// <summary>
  /// A star hidden in a level, one of its achievements: the play screen counts it when the car touches it and
  /// takes the star away (this component), which hides it.
  /// </summary>
  public class AchievementStar : MonoBehaviour, IMB_OnDestroy {
    public void OnDestroy() {
      if (gameObject) gameObject.SetActive(false);
    }
  }
}
