/*
 * Gives a mini-game selection button its inspector-assigned click source and locked overlay, and
 * pairs such a button with a scene reference whose RuntimeSceneRef type subclasses choose.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class MiniGameSelectButton : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder _button;
    /// <summary>
    /// Passes through the forwarder's click stream, so subscribers attach to the UIClickForwarder
    /// itself.
    /// </summary>
    public IObservable<Unit> onClick => _button.onClick;

    [SerializeField, NotNull] GameObject _lockedImage;
    public GameObject lockedImage => _lockedImage;
  }

  [System.Serializable]
  public abstract class MiniGameButtonWithRuntimeSceneRef<A> where A : RuntimeSceneRef {
    [SerializeField, NotNull] MiniGameSelectButton _button;
    [SerializeField, NotNull] A _sceneRef;

    public MiniGameSelectButton button => _button;
    public A sceneRef => _sceneRef;
  }
}
