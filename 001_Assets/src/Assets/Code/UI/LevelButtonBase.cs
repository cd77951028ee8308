/*
 * Shared base for level buttons: it stores the level id, shows it one-based in the label, and
 * exposes a click stream that carries the stored id.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.TLPLib.unity_serialization;
using System;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Components;

namespace Assets.Code.UI {
  public abstract class LevelButtonBase : MonoBehaviour {
    [SerializeField]
    protected Text label;

    public com.beltelor.TLPLib.Reactive.IObservable<LevelId> onClick;

    LevelId levelId;

    public int getLabelSiblingIndex => label.transform.GetSiblingIndex();

    public void Awake() {
      // The map reads the levelId field at click time, so clicks report whatever id was last set;
      // onClick stays null until Awake runs.
      onClick = gameObject.uiClick().map(_ => levelId);
    }
  
    protected void setLevelId(LevelId levelId) {
      this.levelId = levelId;
      // Ids are zero-based, so level 0 is labelled "1".
      label.text = (levelId.value+1).ToString();
    }

    public virtual void setWorld(WorldModel world, LevelId levelId) {
      setLevelId(levelId);
      world.binding.levelNumberStyle.applyStyle(label);
    }
  }
}
