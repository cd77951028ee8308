/*
 * TwoStateToggleable is a two-state component that relays pointer clicks on its collider as a
 * click stream. It never changes state from a click itself. Callers call playForward or rollBack
 * to play the inspector-set tweens, and state stays Animating until the tween completes and sets B
 * or A.
 */
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using static DG.Tweening.TweenSettingsExtensions;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// Pointer click events need a collider for the raycast to hit this object.
  /// </summary>
  [RequireComponent(typeof(Collider))]
  public sealed class TwoStateToggleable : MonoBehaviour, IPointerClickHandler {
    public enum State : byte { A, B, Animating }
    public State state { get; private set; } = State.A;

    readonly Subject<Unit> _click = new Subject<Unit>();
    public IObservable<Unit> click => _click;

    [SerializeField, NotNull] DOTweenAnimation _transitionForward;
    [SerializeField, NotNull] DOTweenAnimation _transitionBackwards;

    public Tween current { get; private set; }

    public void OnPointerClick(PointerEventData eventData) => _click.push(F.unit);

    /// <summary>
    /// Rewind before Play makes the tween start from its beginning even if it already ran. The
    /// completion callback then sets the target state.
    /// </summary>
    Tween playAnimation(Tween anim, State targetedState) {
      state = State.Animating;
      anim.Rewind();
      anim.Play();
      return anim.OnComplete(() => state = targetedState);
    }
    
    /// <summary>
    /// Records the started tween in current so callers can inspect or wait on the latest
    /// transition.
    /// </summary>
    Tween play(Tween transition, State targetedState) => current = playAnimation(transition, targetedState);

    public Tween rollBack() => play(_transitionBackwards.tween, targetedState: State.A);
    public Tween playForward() => play(_transitionForward.tween, targetedState: State.B);
  }
}
