// Replacement of the library's serializable Option of AudioClip.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.unity_serialization {
  [Serializable] public class UnityOptionAudioClip : UnityOption<AudioClip> { }
}
