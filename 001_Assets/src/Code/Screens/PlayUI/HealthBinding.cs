using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Code.Screens.PlayUI {
  /// <summary>
  /// Shows the car's hit points. The most it has had is its maximum: the starting hit points, more once it gains
  /// past them.
  /// </summary>
  public abstract class HealthBinding : MonoBehaviour {
    public abstract void setActive(bool active);
    protected abstract void onHealthUpdate(uint hp);
    protected abstract void onMaxHealthUpdate(uint hp);

    public void bind(IRxVal<uint> hp) {
      setActive(true);
      var max = hp.value;
      onMaxHealthUpdate(max);
      hp.subscribe(gameObject, current => {
        if (current > max) onMaxHealthUpdate(max = current);
        onHealthUpdate(current);
      });
    }
  }
}
