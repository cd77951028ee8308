using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// What the loader shows while the game starts (its loading view): `instance` holds it until the game has started;
  /// the game then sets it to null and the loader takes the view away.
  /// </summary>
  public class TransitionInInstructions {
    public readonly IRxRef<GameObject> instance;

    public TransitionInInstructions(GameObject shown) { instance = RxRef.a(shown); }
  }
}
