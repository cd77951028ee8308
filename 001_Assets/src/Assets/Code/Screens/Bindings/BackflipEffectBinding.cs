/*
 * Plays a one-shot effect: text zooms and fades in, then an icon animation starts, and after a
 * while both are hidden again. Start builds the sequence once and keeps it paused, runAnimations
 * replays it from the beginning, and OnDestroy releases it.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings
{
    public class BackflipEffectBinding : MonoBehaviour, IMB_Start, IMB_OnDestroy
    {
        [NotNull] public DOTweenAnimation iconAnim;
        [NotNull] public Graphic textGraphic;

        private Tween textTween;

        public void Start()
        {
            // Both items start hidden and only appear when the sequence runs.
            disableItems();
            // Auto-kill is off so that the same sequence can be restarted on every runAnimations
            // call. That is also why OnDestroy has to kill it explicitly.
            textTween = DOTween.Sequence().Pause().SetAutoKill(false)
                .AppendCallback(() => textGraphic.gameObject.SetActive(true))
                .Insert(0,
                    textGraphic.transform.DOScale(1, 0.4f).ChangeStartValue(Vector3.one * 2.5f).SetEase(Ease.InQuint)
                )
                .Insert(0,
                    textGraphic.DOFade(1f, 0.4f).ChangeStartValue(new Color(0, 0, 0, 0)).SetEase(Ease.Linear)
                )
                .InsertCallback(
                    0.4f,
                    () =>
                    {
                        // At 0.4 s the text has finished its 2.5-to-1 scale and its fade-in, so
                        // the icon takes over from there.
                        iconAnim.gameObject.SetActive(true);
                        iconAnim.tween.Restart(true);
                    }
                )
                .InsertCallback(2.5f, disableItems);
        }

        private void disableItems()
        {
            iconAnim.gameObject.SetActive(false);
            textGraphic.gameObject.SetActive(false);
        }

        public void runAnimations()
        {
            // If Start has not run yet, textTween is still null at this point.
            textTween.Restart();
        }

        public void OnDestroy()
        {
            textTween.Kill();
        }
    }
}
