using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>A star of the play HUD: its filled look shows over the empty one once it is earned.</summary>
  public class SmallStarBinding : MonoBehaviour {
    [SerializeField, NotNull] GameObject _earned;

    public void setActive(bool active) => _earned.SetActive(active);
  }
}
