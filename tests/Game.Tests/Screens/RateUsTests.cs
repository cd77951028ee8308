/*
 * Tests the rate-us mascot. The constructor clears the static modal-dialog list, adds an event
 * system, and builds the mascot with its small and big anchor points and a dialog anchor. init
 * hands over a config future holding the rate link, the common game configs and a dialog factory
 * on the canvas. The tests drive play time through PlayerPrefs, let time pass, tap the mascot with
 * the mouse and click dialog buttons by label. They then check the windows over the mascot, the
 * dialogs on the canvas, the URL opened, the feedback request sent, and whether a later show
 * brings the mascot back.
 */
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Code.Screens.Dialog;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Job 15: the rate-us mascot comes out once the player has played long enough, asks whether they like
  /// the game, then sends them to the store to rate it or takes their feedback.</summary>
  public class RateUsTests : EngineTest {
    const string rateUrl = "market://details?id=kids.racer";
    readonly RectTransform canvas;
    readonly RateUs rateUs;
    readonly GameObject mascot;
    readonly Transform small, big;

    public RateUsTests() {
      ((System.Collections.IList) typeof(ModalDialog).GetField("dialogList",
        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
      // Mouse taps only reach the mascot through an event system.
      new GameObject("event system").AddComponent<EventSystem>();
      canvas = new GameObject("canvas").AddComponent<RectTransform>();
      var root = inactive("rate us");
      GameObject child(string name, Transform parent, Vector3 at) {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = at;
        return go;
      }
      small = child("mascot small", root.transform, new Vector3(200, 150)).transform;
      big = child("mascot big", root.transform, new Vector3(640, 360)).transform;
      var dialogSmall = child("dialog small", root.transform, Vector3.zero).AddComponent<RectTransform>();
      dialogSmall.localPosition = new Vector3(500, 200);
      mascot = child("mascot", root.transform, Vector3.zero);
      // The mascot starts under no anchor; the tests check which anchor it is moved under.
      rateUs = add<RateUs>(root, ("mascot", mascot), ("mascotAnimator", mascot.AddComponent<Animator>()),
        ("mascotPosSmall", small), ("mascotPosBig", big), ("dialogPosSmall", dialogSmall));
      root.SetActive(true);
    }

    void init(string rateLink = rateUrl) {
      var factory = new DialogFactory(canvas, DialogTests.dialogPrefab());
      rateUs.init(Future.successful(new LORVARELConfig(new LORVARELConfig.Links(rateLink))),
        DefaultGameConfigs.common, F.lazy(() => factory));
    }

    /// <summary>The dialog open on the canvas, after it has slid in.</summary>
    DialogBinding dialog() {
      // Waits for the dialog's slide-in to finish, then expects exactly one dialog on the canvas.
      seconds(0.5f);
      return canvas.GetComponentsInChildren<DialogBinding>().Single();
    }

    static string text(DialogBinding d) => get<Text>(d, "_text").text;
    /// <summary>
    /// Finds the button by its label text and clicks it through its forwarder.
    /// </summary>
    static void click(DialogBinding d, string label) =>
      get<Transform>(d, "_buttonsContainer").GetComponentsInChildren<DialogButton>().Single(b => b.text.text == label)
        .GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());

    /// <summary>
    /// Press and release fall on separate frames so the press can be registered before the release.
    /// </summary>
    static void tap(Vector2 at) {
      Mouse.press(at);
      frames(1);
      Mouse.release();
      frames(1);
    }

    /// <summary>
    /// The windows shown over the mascot are dialogs under the rate-us object, not on the canvas.
    /// </summary>
    string[] mascotWindows() =>
      rateUs.GetComponentsInChildren<DialogBinding>().Select(text).ToArray();

    [Fact]
    public void afterTwoMinutesOfPlayTheMascotAsksAndALikingPlayerIsSentToRateTheGameOnce() {
      // The stored play time is just below the bar: the first show does nothing, and after 0.6 s
      // more of play the mascot comes.
      PlayerPrefs.SetInt("total-time-v2", 119_500);
      init();
      rateUs.show();
      Assert.False(rateUs.gameObject.activeSelf);

      seconds(0.6f);
      rateUs.show();
      Assert.True(rateUs.gameObject.activeSelf && mascot.activeSelf);
      Assert.Same(small, mascot.transform.parent);
      Assert.Equal(new[] { "Hello" }, mascotWindows());
      seconds(1.6f);
      // After 1.6 s the greeting gives way to the question.
      Assert.Equal(new[] { "Do you like this game?" }, mascotWindows());

      tap(small.position);
      var question = dialog();
      Assert.Equal("Do you like this game?", text(question));
      // Tapping the small mascot opens the question as a modal dialog, moves the mascot to the big
      // anchor and clears its own windows.
      Assert.Same(big, mascot.transform.parent);
      Assert.Empty(mascotWindows());
      click(question, "Yes");
      var rate = dialog();
      Assert.Equal("Do you want to rate this game?", text(rate));
      click(rate, "Yes");
      // Agreeing to rate opens the configured link, and only that link.
      Assert.Equal(new[] { rateUrl }, OpenedURLs.all);
      seconds(1.1f);
      var thanks = dialog();
      Assert.Equal("Thank you!", text(thanks));
      click(thanks, "Close");
      seconds(0.6f);
      Assert.False(rateUs.gameObject.activeSelf || mascot.activeSelf);

      rateUs.show();
      // Once the player has rated, a plain show stays hidden, and only forceShow brings the mascot
      // back.
      Assert.False(rateUs.gameObject.activeSelf);
      rateUs.show(forceShow: true);
      Assert.True(rateUs.gameObject.activeSelf);
    }

    [Fact]
    public void aDislikingPlayersFeedbackIsPostedTrimmedWithTheirIdAndBlankFeedbackIsNotSent() {
      init();
      // The first text is sent trimmed; the blank second one still ends with the thank-you dialog
      // but sends nothing.
      foreach (var typed in new[] { "  More trucks please ", "   " }) {
        rateUs.show(forceShow: true);
        seconds(1.6f);
        tap(small.position);
        click(dialog(), "No");
        var form = dialog();
        Assert.Equal("Where can we improve?", text(form));
        get<InputField>(form, "_input").text = typed;
        click(form, "Submit");
        Assert.Equal("Thank you!", text(dialog()));
        click(dialog(), "Close");
        seconds(0.6f);
        Assert.False(rateUs.gameObject.activeSelf);
      }
      // Only one request is sent over both rounds.
      var sent = WebRequests.sent.Single();
      Assert.Equal("http://feedback.example:9000/feedback/create", sent.url);
      Assert.Equal(new[] { "auth_key", "client_id", "data" }, sent.formFields.Keys.OrderBy(k => k));
      // The data field holds the trimmed text after a bracketed prefix, and the client id is the
      // analytics client id.
      Assert.Equal((LORVARELGameAnalytics.clientId.value, "[Kids Racer] More trucks please"),
        (sent.formFields["client_id"], sent.formFields["data"]));
      Assert.NotEqual("", sent.formFields["client_id"]);
    }

    [Fact]
    public void closingTheFirstQuestionLetsTheMascotAskAgainLater() {
      PlayerPrefs.SetInt("total-time-v2", 200_000);
      init();
      rateUs.show();
      seconds(1.6f);
      tap(small.position);
      dialog();
      // Back closes the open modal question and reports that it was handled.
      Assert.True(ModalDialog.handleBack());
      seconds(0.6f);
      Assert.False(rateUs.gameObject.activeSelf);
      rateUs.show();
      // Closing the question is not an answer, so the next show brings the mascot back.
      Assert.True(rateUs.gameObject.activeSelf);
    }

    [Fact]
    public void withoutARateLinkTheMascotNeverComes() {
      init(rateLink: "");
      rateUs.show(forceShow: true);
      Assert.False(rateUs.gameObject.activeSelf);
    }
  }
}
