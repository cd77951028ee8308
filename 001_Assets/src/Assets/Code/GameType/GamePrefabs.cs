/*
 * Holds UI prefab references for a game; the revive popup is optional and, when set, is wrapped
 * with TagPrefab.a.
 */
using System;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
  public class GamePrefabs : MonoBehaviour {
    [NotNull] public RectTransform backButton;

    [NotNull] public Screens.DialogBinding dialogPrefab;

    [SerializeField, NotNull] 
    UnityOptionRevivePopupBinding _revivePopupPrefab;
    
    public Option<TagPrefab<Screens.Bindings.RevivePopupBinding>>
      revivePopupPrefab =>
      _revivePopupPrefab.value.map(TagPrefab.a);

    /// <summary>
    /// Concrete non-generic subclass so Unity can serialize the optional popup binding field.
    /// </summary>
    [Serializable] class UnityOptionRevivePopupBinding : UnityOption<Screens.Bindings.RevivePopupBinding>{}
  }
}
