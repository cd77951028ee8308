/*
 * Provides the screen building blocks that the controller uses: name helpers, an abstract base
 * screen with default behaviour, a wrapper that forwards every member to another screen, and a
 * scene holder that hides and restores a scene's root objects. Screen names come from the screen
 * type's ToString with spaces inserted at case changes, plus an optional suffix. ForwardedScreen
 * passes all calls through but raises its own become-active stream. ScreenAssociatedScene
 * remembers exactly which root objects it turned off, so unhide restores only those.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.beltelor.TLPLib.Data;
using InControl;

namespace Assets.modules.screen_controller {
  public static class IScreenExts {
    /// <summary>
    /// The analytics name is the spaced base name joined with the suffix by a space, via joinOpt.
    /// </summary>
    public static string analyticsScreenName(this IScreen screen) => screen.baseScreenName.joinOpt(screen.nameSuffix, " ");

    public static bool isScreenNameInList<ScreenType, C>(this IScreen<ScreenType> screen, C list)
    where C : IEnumerable<ScreenType> =>
      list.Contains(screen.screenType);
  }

  public static class DefaultScreen {
    /// <summary>
    /// Matches a lowercase letter followed by an uppercase one. The replacement "$1 $2" turns
    /// "MainMenu" into "Main Menu" and "shopItemList" into "shop Item List".
    /// </summary>
    public static readonly Regex baseScreenNameRegex = new Regex("([a-z])([A-Z])");
  }

  public abstract class DefaultScreen<ScreenType> : IScreen<ScreenType> {
    public ScreenType screenType { get; }

    public string nameSuffix { get; }
    public string baseScreenName { get; }
    public virtual Option<IScreenAssociatedScene> associatedScene { get; } = Option<IScreenAssociatedScene>.None;
    public virtual Option<string> analyticsAdditionalData { get; } = Option<string>.None;
    public abstract GameObject gameObject { get; }

    public IRxVal<bool> blockScreenEvents { get { return _blockScreenEvents; } }
    public PlayerAction backAction { get; } = InputController.playerActions.b;

    protected readonly IRxRef<bool> _blockScreenEvents = RxRef.a(false);

    private readonly Subject<Unit> _onBecomeActive = new Subject<Unit>();
    public Observable<Unit> onBecomeActiveObs { get { return _onBecomeActive; } }

    /// <summary>
    /// A null suffix is stored as an empty string. The base name is computed once here from
    /// screenType.
    /// </summary>
    protected DefaultScreen(ScreenType screenType, string nameSuffix = null) {
      this.screenType = screenType;
      this.nameSuffix = nameSuffix ?? "";
      baseScreenName = computeBaseScreenName(screenType);
    }

    public override string ToString() => $"{nameof(DefaultScreen)}[{this.analyticsScreenName()}]";
    public virtual bool backButtonEnabled => true;
    public virtual bool useBackground => true;
    /// <summary>
    /// The default keeps the current screen below any new screen. Returning false makes the
    /// controller replace this screen instead.
    /// </summary>
    public virtual bool recordInHistory(IScreen<ScreenType> newScreen) => true;
    public virtual bool handleBack() => false;

    /// <summary>
    /// Pushes a unit onto the become-active stream, so subscribers hear about each entry.
    /// </summary>
    public virtual void onEnter() => _onBecomeActive.push(F.unit);
    public virtual void disable() => gameObject.SetActive(false);
    /// <summary>
    /// Leaving only deactivates the screen's GameObject. It is not destroyed.
    /// </summary>
    public virtual void onLeave() => disable();

    public static string computeBaseScreenName(ScreenType screen) =>
      DefaultScreen.baseScreenNameRegex.Replace(screen.ToString(), "$1 $2");
  }

  /// <summary>
  /// Forwards every member to backing. Derived classes can override the virtual ones to change
  /// single behaviours while keeping the rest.
  /// </summary>
  public class ForwardedScreen<A, ScreenType> : IScreen<ScreenType> where A : IScreen<ScreenType> {
    protected readonly A backing;

    private readonly Subject<Unit> _onBecomeActive = new Subject<Unit>();
    public Observable<Unit> onBecomeActiveObs => _onBecomeActive;

    public virtual PlayerAction backAction { get; } = InputController.playerActions.b;

    public ForwardedScreen(A backing) { this.backing = backing; }

    public bool backButtonEnabled => backing.backButtonEnabled;
    public virtual string baseScreenName => backing.baseScreenName;
    public virtual string nameSuffix => backing.nameSuffix;
    public virtual GameObject gameObject => backing.gameObject;
    public virtual bool useBackground => backing.useBackground;
    public virtual ScreenType screenType => backing.screenType;

    public virtual bool handleBack() => backing.handleBack();
    public bool recordInHistory(IScreen<ScreenType> newScreen) => backing.recordInHistory(newScreen);
    public virtual void onLeave() => backing.onLeave();

    /// <summary>
    /// Calls the backing screen's onEnter, which fires the backing's stream, and then fires this
    /// wrapper's own separate stream.
    /// </summary>
    public virtual void onEnter() {
      backing.onEnter();
      _onBecomeActive.push(F.unit);
    }

    public virtual IRxVal<bool> blockScreenEvents => backing.blockScreenEvents;

    public Option<IScreenAssociatedScene> associatedScene => backing.associatedScene;
    public Option<string> analyticsAdditionalData => backing.analyticsAdditionalData;
  }

  public class ScreenAssociatedScene : IScreenAssociatedScene {
    public RuntimeSceneRef sceneRef { get; }
    /// <summary>
    /// Holds the root objects that hide switched off, or None while the scene is visible.
    /// </summary>
    private Option<GameObject[]> disabledRootObjects = Option<GameObject[]>.None;

    public ScreenAssociatedScene(RuntimeSceneRef sceneRef) { this.sceneRef = sceneRef; }

    public override string ToString() => $"{nameof(ScreenAssociatedScene)}[" +
      $"{sceneRef}, " +
      $"{nameof(disabledRootObjects)}: {disabledRootObjects.map(a => a.mkStringEnum(", ", "[", "]"))}" +
    "]";    

    /// <summary>
    /// Only root objects that are currently active are recorded and disabled. Objects that were
    /// already inactive stay inactive after unhide. A second hide without an unhide only logs a
    /// warning and keeps the first record.
    /// </summary>
    public void hide(ILog log) {
      if (log.isDebug()) log.debug($"Hiding {this}");
      if (disabledRootObjects.isNone) {
        var disabledObjects = SceneManager.GetSceneByPath(sceneRef.scenePath)
          .GetRootGameObjects()
          .Where(obj => obj.activeSelf).ToArray();
        foreach (var obj in disabledObjects)
          obj.SetActive(false);
        disabledRootObjects = disabledObjects.some();
        if (log.isDebug()) log.debug($"Hidden {this}");
      }
      else if (log.isWarn()) {
        log.warn($"Trying to hide already hidden scene ({sceneRef.sceneName})");
      }
    }

    /// <summary>
    /// Does nothing if the scene is not hidden. After restoring, the record is cleared so a later
    /// hide captures afresh.
    /// </summary>
    public void unhide(ILog log) {
      if (log.isDebug()) log.debug($"Unhiding {this}");
      if (disabledRootObjects.isSome) {
        var root = disabledRootObjects.__unsafeGetValue;
        foreach (var obj in root) {
          // Unity objects that have since been destroyed test false and are skipped.
          if (obj) obj.SetActive(true);
        }
        disabledRootObjects = disabledRootObjects.none;
        if (log.isDebug()) log.debug($"Unhidden {this}");
      }
    }
  }
}
