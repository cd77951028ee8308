/*
 * On level load, gives every FirefighterFire in the scene this shared extinguished sound, but only
 * where the fire has none set already.
 */
using Assets.Code.Models;
using UnityEngine;

namespace Assets.Code.Firefighters {
  public class FirefightersOnLoad : MonoBehaviour, IOnLevelLoad {
    public modules.module_sounds.SoundInfo extinguishedSound;

    public void run() {
      var fires = FindObjectsOfType<FirefighterFire>();
      foreach (var fire in fires) {
        if (!fire.extinguishedSound) {
          fire.extinguishedSound = extinguishedSound;
        }
      }
    }
  }
}
