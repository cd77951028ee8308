/*
 * Splits the free-box count the same way as the coin model: a persisted pref plus a reactive view
 * value copied from it. The boxes property writes both, and each setter turns values below 0 into
 * 0.
 */
using UnityEngine;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Reactive;

namespace Assets.Code.Models {
  public class GameFreeBoxesModel {
    private readonly PrefVal<int> savedBoxesPref;
    private readonly IRxRef<int> viewRxBoxes;
    public IRxVal<int> rxBoxes => viewRxBoxes;

    public GameFreeBoxesModel() {
      savedBoxesPref = PrefVal.player.integer("free-boxes");
      viewRxBoxes = RxRef.a(savedBoxesPref.value);
    }
    public int savedBoxes { get { return savedBoxesPref.value; } set { savedBoxesPref.value = Mathf.Max(value, 0); } }
    public int viewBoxes { get { return viewRxBoxes.value; } set { viewRxBoxes.value = Mathf.Max(value, 0); } }

    public int boxes {
      get { return savedBoxes; }
      set {
        savedBoxes = value;
        viewBoxes = value;
      }
    }
    /// <summary>
    /// Reads the saved count, not the view value.
    /// </summary>
    public bool isFreeBoxAvailable => boxes > 0;
  }
}
