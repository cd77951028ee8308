/*
 * Holds inspector references to a world-select button's click forwarder and its inner transform.
 */
using com.beltelor.TLPLib.Components;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class MiniGamesWorldButton : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _clickForwarder;
    public UIClickForwarder clickForwarder => _clickForwarder;

    [SerializeField, NotNull] Transform _innerElement;
    public Transform innerElement => _innerElement;
  }
}
