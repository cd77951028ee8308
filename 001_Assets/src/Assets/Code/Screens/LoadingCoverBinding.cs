using com.beltelor.TLPLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  /// <summary>
  /// The cover put over the game while a level or a mini-game loads: a background, the game's "loading" picture and
  /// a bar filled by the load's progress.
  /// </summary>
  public class LoadingCoverBinding : MonoBehaviour {
    [SerializeField, NotNull] Image _background;
    [SerializeField, NotNull] Image _loadingText;
    [SerializeField, NotNull] Image _progressBar;
    [SerializeField] float _fadeDuration = 0.25f;

    public class Init {
      readonly LoadingCoverBinding backing;
      readonly IRxRef<bool> _isActive = RxRef.a(false);
      Tween fade;

      /// <summary>Whether a load is going on (from <see cref="startedLoading"/> to <see cref="finishedLoading"/>).</summary>
      public IRxVal<bool> isActive => _isActive;

      /// <param name="background">The cover's background picture; the binding's own when null.</param>
      public Init(LoadingCoverBinding backing, [CanBeNull] Sprite loadingTextImage, [CanBeNull] Sprite background) {
        this.backing = backing;
        if (loadingTextImage) backing._loadingText.sprite = loadingTextImage;
        if (background) backing._background.sprite = background;
        backing.gameObject.SetActive(false);
      }

      /// <summary>Shows the cover over everything, with an empty bar: at once, or fading in.</summary>
      public void startedLoading(bool immediate = false) {
        _isActive.value = true;
        setProgress(0);
        fade?.Kill();
        backing.gameObject.SetActive(true);
        backing.transform.SetAsLastSibling();
        var color = backing._background.color;
        color.a = immediate ? 1 : 0;
        backing._background.color = color;
        fade = immediate ? null : backing._background.DOFade(1, backing._fadeDuration);
      }

      /// <summary>Fills the bar to the share of the load done (0 to 1).</summary>
      public void setProgress(float progress) => backing._progressBar.fillAmount = progress;

      /// <summary>Fills the bar and fades the cover out.</summary>
      public void finishedLoading() {
        setProgress(1);
        _isActive.value = false;
        fade?.Kill();
        fade = backing._background.DOFade(0, backing._fadeDuration).OnComplete(() => {
          if (!_isActive.value) backing.gameObject.SetActive(false);
        });
      }
    }
  }
}
