/*
 * Holds references to the UI pieces that display one day of the daily reward, with no behaviour of
 * its own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Daily {
  public class DailyRewardDayBinding : MonoBehaviour {
    public GameObject activeBackground, passiveBackground, checkmark, checkmarkBox;
    public List<GameObject> coinRewardTiers, boxesRewardTiers;
    public Text dayText, dayAmount;
  }
}
