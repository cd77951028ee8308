/*
 * Asset holding one required DataForGameType so other assets can reference it.
 */
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
  public class DataForGameTypeReference : ScriptableObject {
    [NotNull] public DataForGameType data;
  }
}
