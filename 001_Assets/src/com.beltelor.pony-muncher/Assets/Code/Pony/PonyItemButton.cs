using Assets.Code.Screens;
using Assets.Code.Spine;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Pony {
  /// <summary>
  /// An item of the pony dress-up screen's page: the item's picture in its colours (none when the page has no item
  /// here), a mark when the pony wears it, and a lock (or a watermelon, when a video can unlock it) until unlocked.
  /// </summary>
  public class PonyItemButton : MonoBehaviour {
    public enum LockType : byte { UNLOCKED, LOCK, WATERMELON }

    [SerializeField, NotNull] SpineAtlasRenderer _icon;
    [SerializeField, NotNull] GameObject _equipped, _lock, _watermelon;
    [SerializeField, NotNull] ParticleSystem _sparkle;

    [CanBeNull] PonyCustomizeScreen.ItemWithColor _item;

    [CanBeNull] public PonyCustomizeScreen.ItemWithColor item {
      get => _item;
      set {
        _item = value;
        _icon.gameObject.SetActive(value != null);
        if (value == null) {
          setLockType(LockType.UNLOCKED);
          return;
        }
        _icon.setAtlasRegion(value.item.atlasRegion);
        _icon.set2Colors(value.colorData.colorLight, value.colorData.colorDark);
        _icon.transform.localScale = Vector3.one * value.item.iconScale;
      }
    }

    public void setEquipped(bool equipped) => _equipped.SetActive(equipped);

    public void setLockType(LockType lockType) {
      _lock.SetActive(lockType == LockType.LOCK);
      _watermelon.SetActive(lockType == LockType.WATERMELON);
    }

    public void sparkle() => _sparkle.Play();
  }
}
