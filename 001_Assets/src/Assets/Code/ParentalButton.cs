/*
 * Exposes a parental button's Text label to other code.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Assets.Code {
  public class ParentalButton: MonoBehaviour {
    public Text label;
  }
}
