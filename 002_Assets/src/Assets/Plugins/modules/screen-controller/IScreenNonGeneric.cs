using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using InControl;
using UnityEngine;

namespace Assets.modules.screen_controller {
  /// <summary>
  /// A screen the <see cref="ScreenController{TScreen,TScreenEvent,TScreenType}"/> shows: its object is activated and
  /// <see cref="onEnter"/> called when it becomes the active screen, <see cref="onLeave"/> when another takes its place.
  /// </summary>
  public interface IScreen {
    /// <summary>The screen's name for analytics and logs, before <see cref="nameSuffix"/>.</summary>
    string baseScreenName { get; }
    string nameSuffix { get; }
    GameObject gameObject { get; }
    bool backButtonEnabled { get; }
    bool useBackground { get; }
    /// <summary>The action that goes back from this screen, as the Escape key does.</summary>
    PlayerAction backAction { get; }
    /// <summary>While true, the screen's events are not handled.</summary>
    IRxVal<bool> blockScreenEvents { get; }
    /// <summary>An event each time the screen is entered.</summary>
    Observable<Unit> onBecomeActiveObs { get; }
    /// <summary>The scene the screen lives in, hidden while another screen is shown over it.</summary>
    Option<IScreenAssociatedScene> associatedScene { get; }
    Option<string> analyticsAdditionalData { get; }

    /// <summary>Handles a back press itself; false lets the controller go back.</summary>
    bool handleBack();
    void onEnter();
    void onLeave();
  }
}
