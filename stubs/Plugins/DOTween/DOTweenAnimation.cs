// Stand-in for DOTween's DOTweenAnimation component: a tween of its own object set up in the editor, made when the
// object wakes (Awake) and played at once if autoPlay.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public class DOTweenAnimation : MonoBehaviour {
    public enum AnimationType { Move, LocalMove, LocalRotate, Scale, Color, Fade }

    public AnimationType animationType = AnimationType.LocalMove;
    public float duration = 1, delay;
    public Ease easeType = Ease.OutQuad;
    public int loops = 1;
    public LoopType loopType;
    public Vector3 endValueV3;
    public float endValueFloat;
    public Color endValueColor = Color.white;
    public bool isFrom, autoPlay = true, autoKill = true, isIndependentUpdate;

    public Tween tween { get; private set; }

    void Awake() {
      create();
      if (!autoPlay) tween.Pause();
    }

    void create() {
      var t = transform;
      Tweener made;
      switch (animationType) {
        case AnimationType.Move: made = t.DOMove(endValueV3, duration); break;
        case AnimationType.LocalMove: made = t.DOLocalMove(endValueV3, duration); break;
        case AnimationType.LocalRotate: made = t.DOLocalRotate(endValueV3, duration); break;
        case AnimationType.Scale: made = t.DOScale(endValueV3, duration); break;
        case AnimationType.Color: made = GetComponent<Graphic>().DOColor(endValueColor, duration); break;
        default: made = GetComponent<Graphic>().DOFade(endValueFloat, duration); break;
      }
      if (isFrom) made.From();
      tween = made.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetAutoKill(autoKill).SetUpdate(isIndependentUpdate);
    }

    public void DOPlay() => tween.Play();

    /// <summary>Plays the tween back towards its start.</summary>
    public void DOPlayBackwards() {
      tween.isBackwards = true;
      tween.Play();
    }

    public void DOPause() => tween.Pause();

    /// <summary>Plays again from the start; fromHere: the start is where the object is now.</summary>
    public void DORestart(bool fromHere = false) {
      if (fromHere) {
        tween.Kill();
        create();
      }
      else tween.Restart();
    }
  }
}
