using System.Collections.Generic;
using Assets.Code.Models;
using Assets.Code.UI;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.ScreenElements {
  /// <summary>
  /// The level buttons of a world's level select screen, one per level in order under their parent; they show
  /// again whether each level can be played every time the panel shows.
  /// </summary>
  public class LevelSelectPanelBase : MonoBehaviour, IWorldBoundedScreenElement, IMB_OnEnable {
    [SerializeField, NotNull] LevelButtonBase _buttonPrefab;
    [SerializeField, NotNull] Transform _buttonsParent;

    readonly Subject<LevelId> _levelButtonClick = new Subject<LevelId>();
    readonly List<LevelButtonBase> buttons = new List<LevelButtonBase>();
    WorldModel world;

    /// <summary>The level whose button was clicked.</summary>
    public Observable<LevelId> levelButtonClick => _levelButtonClick;

    public void init(WorldModel world) {
      this.world = world;
      _buttonPrefab.gameObject.SetActive(false);
      for (var i = 0; i < world.binding.numberOfLevels; i++) {
        var button = Instantiate(_buttonPrefab, _buttonsParent, false);
        button.gameObject.SetActive(true);
        var levelId = new LevelId(i);
        button.gameObject.uiClick().subscribe(button.gameObject, _ => _levelButtonClick.push(levelId));
        buttons.Add(button);
      }
      refresh();
    }

    public void OnEnable() => refresh();

    void refresh() {
      if (world == null) return;
      for (var i = 0; i < buttons.Count; i++) buttons[i].setWorld(world, new LevelId(i));
    }
  }
}
