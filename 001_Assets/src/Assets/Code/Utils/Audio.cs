// The game's Audio (Assets.Code.Utils, as ScreensInitPartArgs names it): a sound clip with the volume to play it at,
// set up in the editor.
using System;
using UnityEngine;

namespace Assets.Code.Utils {
  [Serializable]
  public class Audio {
    [SerializeField] AudioClip _clip;
    [SerializeField, Range(0, 1)] float _volume = 1;

    public AudioClip clip => _clip;
    public float volume => _volume;
  }
}
