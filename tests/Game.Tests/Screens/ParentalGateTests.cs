/*
 * Tests the parental gate screen: the constructor builds the screen with a hidden button template,
 * a grid and a question text, and wraps it in an Init with analytics, a dialog factory on a canvas
 * and a screen-event stream recorded into a list. The tests show the gate, read the question to
 * work out the right answer, and click the grid buttons, then check the pass callback, the
 * analytics pass flags, the back events sent and the dialog shown for a wrong answer. A second
 * test shows and disables the gate many times under a fixed seed to check that the answers hold
 * exactly one right value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code;
using Assets.Code.Init;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Job 13: the parental gate asks a multiplication with six answers to pick from; the right one lets the
  /// parent through, a wrong one says so in a dialog; either way the gate goes back.</summary>
  public class ParentalGateTests : EngineTest {
    readonly LORVARELAnalytics analytics = new LORVARELAnalytics();
    readonly List<ScreenEvent> events = new List<ScreenEvent>();
    readonly RectTransform canvas;
    readonly ParentalGateScreen screen;
    readonly ParentalGateScreen.Init gate;

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh screen, event list and
    /// analytics.
    /// </summary>
    public ParentalGateTests() {
      canvas = new GameObject("canvas").AddComponent<RectTransform>();
      var go = inactive("parental gate");
      var template = new GameObject("button");
      template.transform.SetParent(go.transform);
      var label = new GameObject("label").AddComponent<Text>();
      label.transform.SetParent(template.transform);
      // The template button carries the label that each answer copy in the grid takes over.
      screen = add<ParentalGateScreen>(go, ("grid", new GameObject("grid")), ("questionText", go.AddComponent<Text>()),
        ("button", add<ParentalButton>(template, ("label", label))));
      go.SetActive(true);
      var stream = new Subject<ScreenEvent>();
      // Every screen event the gate sends is recorded into the events list.
      stream.subscribe(NoOpDisposableTracker.instance, events.Add);
      var factory = new DialogFactory(canvas, DialogTests.dialogPrefab());
      gate = new ParentalGateScreen.Init(screen, analytics, F.lazy(() => factory), stream);
    }

    ParentalButton[] buttons() => get<GameObject>(screen, "grid").GetComponentsInChildren<ParentalButton>();
    /// <summary>
    /// Works out the answer from the question's first factor: for "7 x 5 = ?" it is 7 · 5 = 35.
    /// </summary>
    int answer() => int.Parse(get<Text>(screen, "questionText").text.Split(' ')[0]) * 5;
    static void click(ParentalButton b) => b.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());
    /// <summary>
    /// Reads the pass flag of every reported gate event, in the order they were reported.
    /// </summary>
    bool[] passes() => analytics.reported.Select(r => ((AE_ParentalGate) r.ev).passed).ToArray();

    [Fact]
    public void theRightAnswerLetsThroughAndAWrongOneShowsADialog() {
      var passed = 0;
      gate.show(() => passed++, "settings");
      // Six answer copies are made in the grid, and the template itself is hidden.
      Assert.Equal((6, false), (buttons().Length, get<ParentalButton>(screen, "button").gameObject.activeSelf));
      Assert.Matches(@"^[5-9] x 5 = \?$", get<Text>(screen, "questionText").text);
      click(buttons().Single(b => b.label.text == answer().ToString()));
      Assert.Equal(1, passed);
      Assert.Equal(new[] { true }, passes());
      // Passing also sends a single back event, so the gate leaves itself.
      Assert.Single(events, e => e == ScreenEventBackClicked.default_);
      // The source passed to show becomes the gate's analytics data, with a fixed prefix in front.
      Assert.Equal(F.some("parental-gate-source-settings"), gate.analyticsAdditionalData);

      gate.show(() => passed++, "shop");
      // A wrong answer is reported as a failed pass, does not call the pass callback, and still
      // sends a back event, which makes two.
      click(buttons().First(b => b.label.text != answer().ToString()));
      Assert.Equal(1, passed);
      Assert.Equal(new[] { true, false }, passes());
      Assert.Equal(2, events.Count);
      var dialog = canvas.GetComponentsInChildren<Assets.Code.Screens.DialogBinding>().Single();
      Assert.Equal("Wrong answer", get<Text>(dialog, "_text").text);
      dialog.GetComponentInChildren<Code.Screens.Dialog.DialogButton>().clickForwarder.OnPointerClick(new PointerEventData());
      // Gives the dialog time to close after its button is clicked.
      seconds(0.5f);

      click(buttons()[0]);
      // Once the gate has gone back, clicking one of its answers reports nothing more.
      Assert.Equal(2, analytics.reported.Count);
    }

    [Fact]
    public void exactlyOneOfTheSixAnswersIsRightEachTime() {
      // A fixed seed makes the 100 questions repeat from run to run.
      UnityEngine.Random.InitState(7);
      for (var i = 0; i < 100; i++) {
        gate.show(() => { }, "settings");
        Assert.Single(buttons(), b => b.label.text == answer().ToString());
        // Disabling between shows clears the previous answers, so the next check sees only the new
        // six.
        gate.disable();
      }
    }
  }
}
