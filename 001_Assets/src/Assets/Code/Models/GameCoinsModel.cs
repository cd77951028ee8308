/*
 * Keeps the coin balance in two places: a persisted pref, and a reactive view value copied from it
 * when the model is built. The coins property writes both, while savedCoins and viewCoins can each
 * be set alone, leaving the other unchanged; each setter turns negatives into 0.
 */
using UnityEngine;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Models {
  public class GameCoinsModel {
    private readonly PrefVal<int> saved;
    private readonly IRxRef<int> viewRx;
    public IRxVal<int> savedRx => saved;
    public IRxVal<int> rx => viewRx;
    public readonly IRxVal<bool> rewardedAdAvailable;

    public GameCoinsModel(IRxVal<bool> rewardedAdAvailable) {
      this.rewardedAdAvailable = rewardedAdAvailable;
      saved = PrefVal.player.integer("currency-total");
      viewRx = RxRef.a(saved.value);
    }

    public int savedCoins { get { return saved.value; } set { saved.value = Mathf.Max(value, 0); } }
    public int viewCoins { get { return viewRx.value; } set { viewRx.value = Mathf.Max(value, 0); } }

    public int coins {
      get { return savedCoins; }
      set {
        savedCoins = value;
        viewCoins = value;
      }
    }

    /// <summary>
    /// Writes all changed PlayerPrefs to disk, not just the coin total.
    /// </summary>
    public void saveOnDisk() { PlayerPrefs.Save(); }
  }
}
