/*
 * Serializable holder for a back button whose enable() activates the button's GameObject. The
 * UnityOption subclass lets the binding be stored as an optional serialized field.
 */
using System;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  [Serializable]
  public class BackButtonBinding {
    [NotNull]
    public BackButton backButton;

    public void enable() => backButton.gameObject.SetActive(true);
  }

  [Serializable]
  public class UnityOptionBackButtonBinding : UnityOption<BackButtonBinding> { }
}
