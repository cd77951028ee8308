/*
 * MiniGamesData is an asset, created from the Game/Mini Games Data menu, that holds the mini-games
 * screen prefab and the small, large and world button prefabs. UnityOptionMiniGames closes the
 * generic UnityOption over it so it can be used as a serialized field type.
 */
using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  [CreateAssetMenu(menuName = "Game/Mini Games Data")]
  public class MiniGamesData : ScriptableObject {
    [SerializeField, NotNull] MiniGamesScreen _screenPrefab;
    [SerializeField, NotNull] UIClickForwarder _buttonPrefabSmall;
    [SerializeField, NotNull] UIClickForwarder _buttonPrefabLarge;
    [SerializeField, NotNull] MiniGamesWorldButton _buttonPrefabWorld;

    public MiniGamesScreen screenPrefab => _screenPrefab;
    public UIClickForwarder buttonPrefabSmall => _buttonPrefabSmall;
    public UIClickForwarder buttonPrefabLarge => _buttonPrefabLarge;
    public MiniGamesWorldButton buttonPrefabWorld => _buttonPrefabWorld;
  }

  [Serializable] public class UnityOptionMiniGames : UnityOption<MiniGamesData> {}
}
