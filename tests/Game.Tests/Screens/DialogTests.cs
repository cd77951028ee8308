/*
 * Drives popup dialogs made by a DialogFactory from a dialog prefab built in code. Buttons are
 * clicked as the event system delivers clicks and the back key is pressed. The tests check the
 * text, the parts shown, button order and colour, the slide in and out, pooled reuse and the
 * actions each path runs. The constructor empties ModalDialog's static list of open dialogs, so no
 * dialog from an earlier test answers the back key. A small Screen type lets a ScreenController
 * show that the back key closes dialogs before it changes the screen.
 */
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Code.Screens.Dialog;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using E = Assets.Code.Screens.enums.ScreensEnum;

namespace Game.Tests.Screens {
  /// <summary>Job 14: popup dialogs made by the game's DialogFactory from a dialog prefab, closed by their buttons
  /// or by the back key through the game's ScreenController.</summary>
  public class DialogTests : EngineTest {
    /// <summary>
    /// Positive and negative buttons differ only by label colour, which lets a test tell the button
    /// types apart.
    /// </summary>
    static readonly Color positiveColor = Color.green, negativeColor = Color.red;
    readonly DialogFactory factory;
    readonly Transform canvas;

    public DialogTests() {
      // The open dialogs are a static list, as a fresh start of the game would find it: empty.
      ((System.Collections.IList) typeof(ModalDialog).GetField("dialogList",
        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
      canvas = new GameObject("canvas").AddComponent<RectTransform>();
      // The factory parents every dialog it shows under this canvas, which is where `shown()`
      // looks for them.
      factory = new DialogFactory((RectTransform) canvas, dialogPrefab());
    }

    static GameObject child(GameObject parent, string name) {
      var go = new GameObject(name);
      go.transform.SetParent(parent.transform, false);
      return go;
    }

    /// <summary>
    /// Wraps a DialogButton in a ScriptableObject prefab. The label colour marks the button's type.
    /// </summary>
    static DialogButtonPrefab buttonPrefab(Color color) {
      var go = new GameObject("button");
      var label = go.AddComponent<Text>();
      label.color = color;
      var prefab = ScriptableObject.CreateInstance<DialogButtonPrefab>();
      set(prefab, "_prefab", add<DialogButton>(go, ("_text", label), ("_clickForwarder", go.AddComponent<UIClickForwarder>())));
      return prefab;
    }

    /// <summary>
    /// Gives the dialog every part DialogBinding reads: text, close button, button prefabs, buttons
    /// container, input field with placeholder, and overlay.
    /// </summary>
    internal static DialogBinding dialogPrefab() {
      var root = new GameObject("dialog");
      root.AddComponent<RectTransform>();
      var input = child(root, "input").AddComponent<InputField>();
      input.placeholder = child(input.gameObject, "placeholder").AddComponent<Text>();
      return add<DialogBinding>(root,
        ("_text", child(root, "text").AddComponent<Text>()), ("_closeButton", child(root, "close")),
        ("_positiveButton", buttonPrefab(positiveColor)), ("_negativeButton", buttonPrefab(negativeColor)),
        ("_buttonsContainer", child(root, "buttons").transform), ("_input", input), ("_overlay", child(root, "overlay")));
    }

    static DialogBinding binding(FloatingWindow window) => window.gameObject.GetComponent<DialogBinding>();
    /// <summary>The dialogs on the canvas, the last shown last.</summary>
    DialogBinding[] shown() => canvas.GetComponentsInChildren<DialogBinding>();

    static string text(DialogBinding d) => get<Text>(d, "_text").text;
    static GameObject part(DialogBinding d, string name) => get<GameObject>(d, name);
    static InputField input(DialogBinding d) => get<InputField>(d, "_input");
    /// <summary>
    /// Passing true counts inactive buttons too, so a leftover button from an earlier use would
    /// show up here.
    /// </summary>
    static string[] labels(DialogBinding d) =>
      get<Transform>(d, "_buttonsContainer").GetComponentsInChildren<DialogButton>(true).Select(b => b.text.text).ToArray();

    /// <summary>A click as the event system delivers it.</summary>
    static void click(GameObject go) => go.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());
    /// <summary>
    /// Single throws unless exactly one active button has the label, so a duplicate or missing
    /// button fails the test.
    /// </summary>
    static void click(DialogBinding d, string label) =>
      click(get<Transform>(d, "_buttonsContainer").GetComponentsInChildren<DialogButton>().Single(b => b.text.text == label).gameObject);

    [Fact]
    public void aQuestionSlidesInAnswersWithTheClickedButtonAndSlidesAway() {
      var answer = factory.createQuestion("Quit?", "Yes", "No");
      var dialog = shown().Single();
      var go = dialog.gameObject;
      Assert.Equal(("Quit?", true, false), (text(dialog), part(dialog, "_overlay").activeSelf, input(dialog).gameObject.activeSelf));
      // Negative comes first: with no side given, No is placed before Yes.
      Assert.Equal(new[] { "No", "Yes" }, labels(dialog));
      Assert.False(part(dialog, "_closeButton").activeSelf); // no close action given: nothing but the answers
      Assert.Equal(new[] { negativeColor, positiveColor },
        dialog.GetComponentsInChildren<DialogButton>().Select(b => b.text.color));
      Assert.Equal(FloatingWindow.DEFAULT_SIZE, go.GetComponent<RectTransform>().sizeDelta);
      // A new dialog starts 1000 above the centre and reaches it within 0.42 s.
      near(1000, go.transform.localPosition.y);
      seconds(0.42f);
      near(0, go.transform.localPosition.y);

      click(dialog, "Yes");
      // The click completes the answer with Some(true) and hides the overlay at once.
      Assert.Equal(F.some(true), answer.value);
      Assert.False(part(dialog, "_overlay").activeSelf);
      seconds(0.2f);
      // The dialog slides downward past -100 by 0.2 s and turns inactive by 0.42 s. With no dialog
      // open, handleBack reports nothing handled.
      Assert.True(go.activeSelf && go.transform.localPosition.y < -100);
      seconds(0.22f);
      Assert.False(go.activeSelf);
      Assert.False(ModalDialog.handleBack());
    }

    [Fact]
    public void theBackKeyClosesTheTopDialogFirstThenGoesBackAScreen() {
      var start = new Screen(E.Start);
      var sc = new ScreenController(new LORVARELAnalytics(), start, new Subject<ScreenEvent>());
      var settings = new Screen(E.Settings);
      sc.goToNextScreen(settings);
      var info = factory.createShortInfo("Saved", "Close");
      Assert.Equal(new[] { "Close" }, labels(binding(info)));
      var answer = factory.createQuestion("Really?", "Yes", "No");
      // One frame after Escape lets the key be handled.
      void back() { Keyboard.press(KeyCode.Escape); frames(1); }

      // The question, shown last, closes first without an answer, while the info dialog stays and
      // the screen does not change.
      back();
      seconds(0.5f);
      Assert.Equal((false, true, 1), (answer.isCompleted, info.gameObject.activeSelf, shown().Length));
      Assert.Same(settings, sc.active.value);

      back();
      seconds(0.5f);
      Assert.Equal((false, 0), (info.gameObject.activeSelf, shown().Length));
      Assert.Same(settings, sc.active.value);

      // With no dialog left, the back key goes from settings back to start.
      back();
      Assert.Same(start, sc.active.value);
    }

    [Fact]
    public void anInputDialogHandsTheTypedTextToTheClickedButtonAndStartsEmpty() {
      string sent = null;
      var dialog = ModalInputDialog.runInput("Where can we improve?", "Write here...", F.these(
          new ModalInputDialog.ButtonData("Close", ModalDialog.ButtonType.NEGATIVE),
          new ModalInputDialog.ButtonData("Submit", ModalDialog.ButtonType.POSITIVE,
            formText => new ModalDialog.BA_Code(() => sent = formText))),
        factory.pool, ModalDialog.BA_NoOp.instance);
      var field = input(binding(dialog));
      // The field is shown with its placeholder, and its text starts empty.
      Assert.Equal((true, "Write here...", ""), (field.gameObject.activeSelf, field.placeholder.GetComponent<Text>().text, field.text));
      field.text = "More cars";
      click(binding(dialog), "Submit");
      // Submit's action receives the text typed in the field.
      Assert.Equal("More cars", sent);
      seconds(0.5f);

      var next = ModalInputDialog.runInput("Again?", "...", new ModalInputDialog.ButtonData("Send", ModalDialog.ButtonType.POSITIVE,
          formText => new ModalDialog.BA_Code(() => sent = formText)).thiz().t<ModalInputDialog.ButtonData>(),
        factory.pool, ModalDialog.BA_NoOp.instance);
      // After the first dialog slid away, the pool hands out the same object again with its field
      // cleared, so Send passes an empty string.
      Assert.Same(dialog.gameObject, next.gameObject);
      Assert.Equal("", input(binding(next)).text);
      click(binding(next), "Send");
      Assert.Equal("", sent);
      seconds(0.5f);
    }

    [Fact]
    public void theCloseButtonAndTheBackKeyRunTheCloseActionTheOtherButtonsTheirOwn() {
      var log = "";
      // Each action appends one letter to the log. `ask` gives the question the close action x.
      ModalDialog.ButtonAction note(string s) => new ModalDialog.BA_Code(() => log += s);
      ModalDialog ask(bool yesOnTheRightSide) => factory.createQuestion("Sure?",
        new ModalDialog.ButtonData("Yes", ModalDialog.ButtonType.POSITIVE, note("y")),
        new ModalDialog.ButtonData("No", ModalDialog.ButtonType.NEGATIVE, note("n")), note("x"), yesOnTheRightSide);

      var dialog = ask(false);
      // With yesOnTheRightSide false the order is Yes, then No.
      Assert.Equal(new[] { "Yes", "No" }, labels(binding(dialog)));
      Assert.True(part(binding(dialog), "_closeButton").activeSelf);
      click(part(binding(dialog), "_closeButton"));
      // The close button ran x and closed the dialog, so the back key finds nothing open.
      Assert.False(ModalDialog.handleBack());
      ask(true);
      // With a dialog open, the back key is handled and runs the close action x again.
      Assert.True(ModalDialog.handleBack());
      click(binding(ask(true)), "No");
      var info = factory.createShortInfo("Info", "OK", ModalDialog.ButtonType.POSITIVE, default, note("o"));
      Assert.False(part(binding(info), "_closeButton").activeSelf);
      click(binding(info), "OK");
      // The log reads x from the close button, x from the back key, n from No, then o from the
      // click on OK.
      Assert.Equal("xxno", log);
      Assert.False(ModalDialog.handleBack());
      seconds(0.5f);
    }

    [Fact]
    public void aReusedDialogComesBackCentredWithOnlyItsOwnButtons() {
      factory.createQuestion("One?", "Yes", "No");
      var go = shown().Single().gameObject;
      seconds(0.2f);
      click(shown().Single(), "Yes");
      seconds(0.5f);

      // The pool returns the same object, still under the canvas, and resizes it to the size
      // given.
      var second = factory.createShortInfo("Two", "Close", size: new Vector2(800, 200));
      Assert.Same(go, second.gameObject);
      Assert.Same(canvas, go.transform.parent);
      Assert.Equal(new Vector2(800, 200), go.GetComponent<RectTransform>().sizeDelta);
      // Read after one frame: even counting inactive buttons, only Close is there and the old Yes
      // and No buttons are gone.
      frames(1);
      Assert.Equal(new[] { "Close" }, labels(binding(second)));
      seconds(0.42f);
      // The reused dialog slides in to the centre again.
      near(0, go.transform.localPosition.y);
      click(binding(second), "Close");
      seconds(0.5f);
    }

    [Fact]
    public void aFloatingWindowShowsOnlyItsTextAndTheBackKeyLeavesIt() {
      var window = FloatingWindow.create("Hello!", factory.pool);
      var d = binding(window);
      // A floating window shows only its text, with no overlay, close button or input. The back
      // key does not treat it as a dialog to close.
      Assert.Equal(("Hello!", false, false, false), (text(d), part(d, "_overlay").activeSelf,
        part(d, "_closeButton").activeSelf, input(d).gameObject.activeSelf));
      Assert.False(ModalDialog.handleBack());
      window.Dispose();
      // Dispose hides the window at once.
      Assert.False(window.gameObject.activeSelf);
    }

    /// <summary>A game screen over its own object.</summary>
    sealed class Screen : DefaultScreen, GameUsableScreen {
      public override GameObject gameObject { get; }
      public override Option<Assets.modules.screen_controller.IScreenAssociatedScene> associatedScene => F.none_;
      /// <summary>
      /// Makes a GameObject named after the screen type.
      /// </summary>
      public Screen(E type) : base(type) => gameObject = new GameObject(type.ToString());
      /// <summary>
      /// Every new screen is recorded, so the back key can return from settings to start.
      /// </summary>
      public override bool recordInHistory(Assets.modules.screen_controller.IScreen<E> newScreen) => true;
      public void Dispose() { }
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }
  }
}
