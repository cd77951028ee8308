/*
 * Builds the shared driving controls of a play screen from serialized scene references and a
 * parameter bundle. The nested Init, which subclasses construct, combines each control's enabled
 * state with the pause state. It then wires the go button, the optional tilt control, the banner
 * offset, the optional health bar and the optional back button, all subscribed to the backing game
 * object. Each frame it turns the go button and the tilt output into the car input that the base
 * play UI exposes. Subclasses read backing, go, tiltActive, actionsActive and uiPositionTransform
 * to add their own controls after this constructor has run.
 */
using AdvancedInspector;
using Assets.Code.Screens.Bindings;
using Assets.modules.code_events.Events;
using Code.Screens.PlayUI;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  public abstract class StandardPlayUIBase : PlayUI {
    /// <summary>
    /// Parent of the control layout; its starting local position is the rest position, and Init
    /// raises it by bannerOffsetY while the banner shows.
    /// </summary>
    [SerializeField, NotNull] private Transform uIPosition;
    [SerializeField, NotNull] private UnityOptionHealthBinding healthBinding;
    [SerializeField, NotNull] private UnityOptionBackButtonBinding backButtonOpt;
    /// <summary>
    /// Click zone of the go button, kept apart from goButtonImageGO so the visuals can be hidden by
    /// the enabled state without deactivating the zone.
    /// </summary>
    [NotNull] [FormerlySerializedAs("goButton")] public UIDownUp goZone;
    [SerializeField, NotNull] [FormerlySerializedAs("goButtonImage"), Help(HelpType.Info, "Reference to the go forward image component.")] Image _goButtonImage;
    public Image goButtonImage => _goButtonImage;
    [SerializeField, NotNull, Help(HelpType.Info, "Reference to the go forward button visual part, without the click zone.")] GameObject goButtonImageGO;
    /// <summary>
    /// Upward shift in local units applied to uIPosition while moveGUIUp is true, for example from
    /// y 0 to y 75 with the default.
    /// </summary>
    [SerializeField] int bannerOffsetY = 75;
    [SerializeField, NotNull] Image[] goControllerImages;
    [SerializeField, NotNull, DontAllowSceneObject] DualButtonOption tiltPrefab;
    /// <summary>
    /// Raised from Init when the go button goes down and when it goes up, respectively.
    /// </summary>
    [SerializeField, NotNull, CreateDerived] CodeEvent[] goPressed = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] CodeEvent[] goReleased = CodeEvent.empty;

    /// <summary>
    /// Inputs to Init bundled as one immutable value with field-by-field equality; hpOpt is absent
    /// when there are no hit points to show.
    /// </summary>
    public struct StandardPlayUIBaseParameters : System.IEquatable<StandardPlayUIBaseParameters> {
      public readonly IRxVal<bool> moveGUIUp;
      public readonly Option<IRxVal<uint>> hpOpt;
      public readonly BaseCar car;
      public readonly UnityOptionGraphicStyle graphicStyleOpt;

      public readonly IRxVal<ButtonState>
        goEnabled, 
        tiltEnabled, 
        actionsEnabled;

      public readonly bool tiltControlsColorsBeingUsed;
      public readonly Color tiltControlsColor;

      public StandardPlayUIBaseParameters(
        IRxVal<bool> moveGUIUp, Option<IRxVal<uint>> hpOpt,
        BaseCar car, UnityOptionGraphicStyle graphicStyleOpt,
        IRxVal<ButtonState> goEnabled, IRxVal<ButtonState> tiltEnabled, IRxVal<ButtonState> actionsEnabled,
        bool tiltControlsColorsBeingUsed, Color tiltControlsColor
      ) {
        this.moveGUIUp = moveGUIUp;
        this.hpOpt = hpOpt;
        this.car = car;
        this.graphicStyleOpt = graphicStyleOpt;
        this.goEnabled = goEnabled;
        this.tiltEnabled = tiltEnabled;
        this.actionsEnabled = actionsEnabled;
        this.tiltControlsColorsBeingUsed = tiltControlsColorsBeingUsed;
        this.tiltControlsColor = tiltControlsColor;
      }

      public override string ToString() =>
        $"StandardPlayUIBaseParameters(moveGUIUp: {moveGUIUp}, hpOpt: {hpOpt}, car: {car}, " +
        $"graphicStyleOpt: {graphicStyleOpt}, goEnabled: {goEnabled}, tiltEnabled: {tiltEnabled}, " +
        $"actionsEnabled: {actionsEnabled}, tiltControlsColorsBeingUsed: {tiltControlsColorsBeingUsed}, " +
        $"tiltControlsColor: {tiltControlsColor})";

      public override int GetHashCode() {
        unchecked {
          var hash = 0;
          // Each step multiplies the running hash by 397 and XORs in the next field's hash,
          // wrapping on overflow; a null field adds 0, so after two fields the hash is h1 * 397 ^
          // h2.
          hash = hash * 397 ^ (moveGUIUp == null ? 0 : moveGUIUp.GetHashCode());
          hash = hash * 397 ^ hpOpt.GetHashCode();
          hash = hash * 397 ^ (car == null ? 0 : car.GetHashCode());
          hash = hash * 397 ^ (graphicStyleOpt == null ? 0 : graphicStyleOpt.GetHashCode());
          hash = hash * 397 ^ (goEnabled == null ? 0 : goEnabled.GetHashCode());
          hash = hash * 397 ^ (tiltEnabled == null ? 0 : tiltEnabled.GetHashCode());
          hash = hash * 397 ^ (actionsEnabled == null ? 0 : actionsEnabled.GetHashCode());
          hash = hash * 397 ^ tiltControlsColorsBeingUsed.GetHashCode();
          hash = hash * 397 ^ tiltControlsColor.GetHashCode();
          return hash;
        }
      }

      /// <summary>
      /// Two bundles are equal only when all nine fields match, checked in declaration order and
      /// stopping at the first mismatch.
      /// </summary>
      public bool Equals(StandardPlayUIBaseParameters other) =>
        moveGUIUp.Equals(other.moveGUIUp)
        && hpOpt.Equals(other.hpOpt)
        && car.Equals(other.car)
        && graphicStyleOpt.Equals(other.graphicStyleOpt)
        && goEnabled.Equals(other.goEnabled)
        && tiltEnabled.Equals(other.tiltEnabled)
        && actionsEnabled.Equals(other.actionsEnabled)
        && tiltControlsColorsBeingUsed.Equals(other.tiltControlsColorsBeingUsed)
        && tiltControlsColor.Equals(other.tiltControlsColor);

      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is StandardPlayUIBaseParameters && Equals((StandardPlayUIBaseParameters) obj);
      }

      /// <summary>
      /// Both operators use the field-wise Equals above.
      /// </summary>
      public static bool operator ==(StandardPlayUIBaseParameters left, StandardPlayUIBaseParameters right) => left.Equals(right);
      public static bool operator !=(StandardPlayUIBaseParameters left, StandardPlayUIBaseParameters right) => !left.Equals(right);
    }

    public abstract class Init : Screens.PlayUI.PlayUI.Init {
      public readonly StandardPlayUIBase backing;
      protected readonly Screens.PlayUI.PlayUI.PlayUIButton go;
      /// <summary>
      /// True only while the matching control is enabled and the game is playing; subclasses use
      /// these to gate their own buttons.
      /// </summary>
      protected readonly IRxVal<bool> tiltActive, actionsActive;

      /// <summary>
      /// Lets subclasses parent extra control modules under the same layout root that the banner
      /// offset moves.
      /// </summary>
      protected Transform uiPositionTransform => backing.uIPosition;

      protected Init(
        StandardPlayUIBase backing, StandardPlayUIBaseParameters parameters, PausePanelBinding pausePanel
      ) : base(backing, parameters.car, parameters.graphicStyleOpt, pausePanel, parameters.actionsEnabled) {
        this.backing = backing;
        // Controls act only while enabled and the game is not paused.
        IRxVal<bool> active(IRxVal<ButtonState> state) =>
          state.zip(pauseState, (s, pause) => s.isEnabled() && pause == PauseState.PLAYING);
        // goActive stays local because only the go button's isActive closure reads it.
        var goActive = active(parameters.goEnabled);
        tiltActive = active(parameters.tiltEnabled);
        actionsActive = active(parameters.actionsEnabled);

        // The go button answers both the on-screen zone and the controller's a and rightTrigger;
        // isActive reads goActive at each query, so pausing or disabling takes effect at once.
        go = new Screens.PlayUI.PlayUI.PlayUIButton(
          backing, new[] { backing.goZone.gameObject },
          new[] { InputController.playerActions.a, InputController.playerActions.rightTrigger },
          isActive: () => goActive.value
        );
        go.onDown.subscribe(backing.gameObject, _ => backing.goPressed.invoke());
        go.onUp.subscribe(backing.gameObject, _ => backing.goReleased.invoke());
        // Only the button's visual part follows visualsEnabled; whether the zone responds is
        // decided separately by goActive.
        parameters.goEnabled.subscribe(backing.gameObject, state => backing.goButtonImageGO.SetActive(state.visualsEnabled()));
        ControllerUIHelpers.enableImages(backing.gameObject, parameters.goEnabled, backing.goControllerImages);

        // tilt is optional, present only when createTilt builds a control from tiltPrefab, which
        // is why the code below reads it with foreach and fold.
        var tilt = createTilt(
          backing, backing.tiltPrefab, parameters.tiltEnabled, () => tiltActive.value, uiPositionTransform
        );
        foreach (var tiltInit in tilt) {
          // The configured colour replaces both arrow images only when the flag is set; otherwise
          // the prefab's own colours remain.
          if (parameters.tiltControlsColorsBeingUsed)
            tiltInit.backing.leftImage.color = tiltInit.backing.rightImage.color = parameters.tiltControlsColor;
        }

        // Make room for the banner when it shows.
        var uiPosition = uiPositionTransform.localPosition;
        // uiPosition is read once before subscribing, so each toggle sets an absolute position and
        // repeated true values never stack the offset.
        parameters.moveGUIUp.subscribe(backing.gameObject, up =>
          uiPositionTransform.localPosition = up ? uiPosition + Vector3.up * backing.bannerOffsetY : uiPosition
        );

        var healthBindingOpt = backing.healthBinding.value;
        // The health bar starts hidden so it stays off when hpOpt is absent.
        foreach (var healthBinding in healthBindingOpt) healthBinding.setActive(false);
        foreach (var hp in parameters.hpOpt) {
          // Hit points without a health binding are logged as an error and nothing is bound.
          if (healthBindingOpt.isNone) Log.d.error(initErrorMsg("hit points"), backing);
          foreach (var healthBinding in healthBindingOpt) healthBinding.bind(hp);
        }

        // When a back button is present, it is enabled and its clicks route to handleBack.
        foreach (var backButton in backing.backButtonOpt.value) {
          backButton.enable();
          backButton.backButton.onClick.subscribe(backing.gameObject, _ => handleBack());
        }

        // Rebuilds the car input every frame: holding go gives AccelerateForward, otherwise
        // Nothing, and steering is the tilt output, or 0 when there is no tilt control.
        tracker.track(ASync.EveryFrame(backing, () => {
          _carInput = new CarInput(
            go.isDown ? BaseCar.DriveMode.AccelerateForward : BaseCar.DriveMode.Nothing,
            tilt.fold(0f, t => t.outputRx.value)
          );
          return true;
        }));
      }

      /// <summary>
      /// Builds messages such as "Initializing StandardPlayUIBase(MyUI) with hit points, but it is
      /// not defined!".
      /// </summary>
      private string initErrorMsg(string property) => $"Initializing {nameof(StandardPlayUIBase)}({backing.name}) with {property}, " + "but it is not defined!";
    }
  }
}
