using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
    /// <summary>A clickable on/off button: shows its "on" look when enabled and its "off" look otherwise.</summary>
    public class ToggleBinding : MonoBehaviour
    {
        [SerializeField, NotNull] GameObject _on = null;
        [SerializeField, NotNull] GameObject _off = null;

        public IObservable<Unit> uiClick => gameObject.uiClick();

        public virtual void setEnabled(bool enabled) {
            _on.SetActive(enabled);
            _off.SetActive(!enabled);
        }
    }
}
