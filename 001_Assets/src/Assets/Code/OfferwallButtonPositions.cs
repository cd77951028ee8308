/*
 * Reparents the offerwall button under the play-screen anchor or the normal anchor; passing false
 * to SetParent keeps its local values relative to the new parent.
 */
using UnityEngine;

namespace Assets.Code {
  public class OfferwallButtonPositions : MonoBehaviour {
    [SerializeField] RectTransform _normalPosition;
    public RectTransform normalPosition => _normalPosition;
    [SerializeField] RectTransform _playScreenPosition;
    public RectTransform playScreenPosition => _playScreenPosition;
    [SerializeField] OfferwallButton _button;
    public OfferwallButton button => _button;

    public void setPosition(bool inPlayScreen) =>
      button.transform.SetParent(inPlayScreen ? playScreenPosition : normalPosition, false);
  }
}
