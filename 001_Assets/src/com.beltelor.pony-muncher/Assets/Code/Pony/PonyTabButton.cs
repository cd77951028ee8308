using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Pony {
  /// <summary>A tab of the pony dress-up screen: its icon, and a mark while it is the open tab.</summary>
  public class PonyTabButton : MonoBehaviour {
    [SerializeField, NotNull] Image _icon;
    [SerializeField, NotNull] GameObject _activeMark;

    public void setIcon(Sprite icon) => _icon.sprite = icon;
    public void setActive(bool active) => _activeMark.SetActive(active);
  }
}
