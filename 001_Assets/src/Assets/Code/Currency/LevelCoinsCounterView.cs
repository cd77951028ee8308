using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.TLPLib.Tween.fun_tween;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.Currency {
    public class LevelCoinsCounterView : MonoBehaviour {
        [SerializeField, NotNull] private Text _count;
        [SerializeField, NotNull] private Image _image;

        // Constructing instance should call AWAKE, but it is called but before that and instance constructor is called after that.
        // It is causing DoTween issues + I need initialisation to happen as soon as possible. I am making my own init system.
        public class Init : System.IDisposable {
            private readonly LevelCoinsCounterView backing;
            private readonly IDisposableTracker tracker = new DisposableTracker();

            public Init (LevelCoinsCounterView backing, IObservable<uint> collectedCoins, Sprite gameCoinSprite) {
                this.backing = backing;
                backing._image.sprite = gameCoinSprite;

                var scaleTween = Tweener.tweenScale( backing._image.transform, backing._image.transform.localScale, Vector3.one * 1.2f, Eases.quadIn, 0.1f );
                var manager = scaleTween.managed();

                tracker.track( new Subscription( () => manager.stop() ) );

                collectedCoins.subscribe( tracker, (coins) => {
                    backing._count.text = coins.ToString();
                    manager.play( true );
                } );
            }

            public void Dispose() {
                tracker.Dispose();
                GameObject.Destroy( backing.gameObject );
            }
        }
    }
}
