/*
 * Exposes a stream that emits this object's serialized colour each time the click forwarder
 * reports a click.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class ClickableColor : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder forwarder;
    [SerializeField] Color _color = Color.white;
    public Color color { get { return _color; } }

    /// <summary>
    /// Caches the Rx.map() so it's not recreated on every onClick.
    /// </summary>
    IObservable<Color> __colorClicked;
    
    public IObservable<Color> colorClicked {
      // Every subscriber shares one mapped stream, and the colour is read when each click arrives,
      // so a later change to _color shows in later emissions.
      get { return __colorClicked ?? (__colorClicked = forwarder.onClick.map(_ => color)); }
    }
  }
}
