using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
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
      get { return __colorClicked ?? (__colorClicked = forwarder.onClick.map(_ => color)); }
    }
  }
}
