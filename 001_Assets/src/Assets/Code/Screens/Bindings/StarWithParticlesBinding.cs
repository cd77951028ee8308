using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  /// <summary>A star of the advanced level finished screen: shown at once when got before, popping in with sparkles when got now.</summary>
  public class StarWithParticlesBinding : MonoBehaviour {
    [SerializeField, NotNull] GameObject _star;
    [SerializeField, NotNull] DOTweenAnimation _pop;
    [SerializeField, NotNull] ParticleSystem _particles;

    public void setActive(bool active) => _star.SetActive(active);

    public void animate() {
      _star.SetActive(true);
      _pop.DORestart(true);
      _particles.Play();
    }
  }
}
