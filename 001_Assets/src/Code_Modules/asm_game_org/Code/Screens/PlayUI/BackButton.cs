using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>An on-screen back button: a click does what the device's back does.</summary>
  public class BackButton : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _button;

    public IObservable<Unit> onClick => _button.onClick;
  }
}
