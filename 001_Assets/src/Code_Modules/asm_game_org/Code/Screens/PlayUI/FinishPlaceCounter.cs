using Assets.Code.Models;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>Shows the place the player finished the race in, once the race is over.</summary>
  public class FinishPlaceCounter : MonoBehaviour {
    [SerializeField, NotNull] Text _place;

    public void init(IObservable<FinishData> onRaceFinished) {
      gameObject.SetActive(false);
      onRaceFinished.subscribe(gameObject, finish => {
        _place.text = finish.place.ToString();
        gameObject.SetActive(true);
      });
    }
  }
}
