/*
 * Tests the settings-screen toggles by building each binding on an inactive object, setting its
 * fields by name, activating it and clicking it through its UIClickForwarder. Each test then
 * checks three things: the static setting, which of the "on" and "off" children is shown, and the
 * value stored in PlayerPrefs. The consent test puts a DialogFactory on a throwaway canvas and
 * answers each dialog by its button label. The refill test builds a fuel panel over an
 * AdvancedGameModel and reads which of its three buttons are active. The settings are static, so
 * each test first sets the value it starts from.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Factories;
using Code.Screens.Dialog;
using com.beltelor.LORVARELGame.user_consent;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Screens {
  /// <summary>Jobs 4 and 13: the settings screen's toggles bound to the saved settings, the data-collection consent
  /// toggle with its confirmation dialog; the advanced game's fuel refill panel.</summary>
  public class SettingsToggleTests : EngineTest {
    /// <summary>
    /// The "_on" and "_off" children are appended after the caller's fields, so every toggle gets
    /// them. The object is activated only after all fields are in place.
    /// </summary>
    static T toggle<T>(string name, params (string, object)[] fields) where T : ToggleBinding {
      var go = inactive(name);
      GameObject on = new GameObject("on"), off = new GameObject("off");
      on.transform.SetParent(go.transform);
      off.transform.SetParent(go.transform);
      var t = add<T>(go, fields.Concat(new (string, object)[] { ("_on", on), ("_off", off) }).ToArray());
      go.SetActive(true);
      return t;
    }

    static bool shownOn(ToggleBinding t) {
      // Asserts that exactly one of the two children is active, so a binding that shows both or
      // neither fails here instead of reading as on or off.
      Assert.NotEqual(get<GameObject>(t, "_on").activeSelf, get<GameObject>(t, "_off").activeSelf);
      return get<GameObject>(t, "_on").activeSelf;
    }

    static void click(Component c) => c.GetComponent<UIClickForwarder>().OnPointerClick(new PointerEventData());

    [Fact]
    public void theMusicToggleFlipsTheSavedSettingAndFollowsIt() {
      Settings.musicEnabled.value = true;
      var music = toggle<MusicToggle>("music");
      // One frame runs before the first check of what the toggle shows.
      frames(1);
      Assert.True(shownOn(music));

      click(music);
      // After one click the setting is false, the "off" child is shown and the stored int is 0.
      // The default of 1 passed to GetInt makes a missing key fail the check.
      Assert.Equal((false, false, 0), (Settings.musicEnabled.value, shownOn(music), PlayerPrefs.GetInt("music-enabled", 1)));
      // Setting the value directly, not by clicking, must still update the toggle, so it follows
      // the setting and not only its own clicks.
      Settings.musicEnabled.value = true;
      Assert.True(shownOn(music));
    }

    [Fact]
    public void theTwoControlTogglesShowWhichOneIsChosen() {
      Settings.accelerometerControls.value = false;
      // Both bindings watch one setting. The one with enablesAccelerometer true shows "on" while
      // the setting is true, and the other shows "on" while it is false.
      var tilt = toggle<AccelerometerToggle>("tilt", ("enablesAccelerometer", true));
      var buttons = toggle<AccelerometerToggle>("buttons", ("enablesAccelerometer", false));
      frames(1);
      Assert.Equal((false, true), (shownOn(tilt), shownOn(buttons)));

      click(tilt);
      Assert.Equal((true, true, false), (Settings.accelerometerControls.value, shownOn(tilt), shownOn(buttons)));
      // Clicking the already chosen tilt toggle leaves the setting true, so these toggles select a
      // mode rather than flip it.
      click(tilt);
      Assert.True(Settings.accelerometerControls.value);
      click(buttons);
      Assert.Equal((false, false, true), (Settings.accelerometerControls.value, shownOn(tilt), shownOn(buttons)));
    }

    [Fact]
    public void optingOutOfDataCollectionAsksFirstAndOptingBackInDoesNot() {
      // The consent value is a static global, so it is set to true before the toggle is built.
      var consent = GlobalConsent.dataCollectionAllowedGlobal;
      consent.value = true;
      var canvas = new GameObject("canvas").AddComponent<RectTransform>();
      var factory = new DialogFactory(canvas, DialogTests.dialogPrefab());
      var dataCollection = toggle<DataCollectionToggle>("data collection");
      new DataCollectionToggle.Init(dataCollection, F.lazy(() => factory));
      Assert.True(shownOn(dataCollection));
      // Single makes the test fail if there is no dialog under the canvas, or more than one.
      DialogBinding shown() => canvas.GetComponentsInChildren<DialogBinding>().Single();
      void answer(string label) {
        frames(1);
        var dialog = shown();
        // Waits a frame for the dialog to appear, clicks the button whose label matches, then lets
        // half a second pass for the dialog to close.
        click(dialog.GetComponentsInChildren<DialogButton>().Single(b => b.text.text == label));
        seconds(0.5f);
      }

      click(dataCollection);
      // Opting out first asks, in a 950 by 300 dialog. Answering "No" leaves consent and the
      // toggle on.
      Assert.Equal(new Vector2(950, 300), shown().GetComponent<RectTransform>().sizeDelta);
      answer("No");
      Assert.Equal((true, true), (consent.value, shownOn(dataCollection)));

      click(dataCollection);
      answer("Yes");
      // Answering "Yes" turns consent off and stores 0. A second, 600 by 400 dialog then confirms
      // the opt-out and is closed with "Close".
      Assert.Equal((false, false, 0), (consent.value, shownOn(dataCollection), PlayerPrefs.GetInt("data-collection-allowed-global", 1)));
      Assert.StartsWith("Opt-out successful.", get<Text>(shown(), "_text").text);
      Assert.Equal(new Vector2(600, 400), shown().GetComponent<RectTransform>().sizeDelta);
      answer("Close");

      // Opting back in shows no dialog and sets consent straight back to true.
      click(dataCollection);
      Assert.Empty(canvas.GetComponentsInChildren<DialogBinding>());
      Assert.Equal((true, true), (consent.value, shownOn(dataCollection)));
    }

    [Fact]
    public void theRefillPanelOffersAFreeRefillOrBuyingAndClosesWhenTheTankIsFull() {
      // Builds the panel with three forwarder children for its free, buy and watch buttons, then
      // calls show before initAdvanced.
      GasRefillPanelBinding panel(AdvancedGameModel model) {
        var go = inactive("refill");
        UIClickForwarder button(string name) {
          var b = new GameObject(name).AddComponent<UIClickForwarder>();
          b.transform.SetParent(go.transform);
          return b;
        }
        var p = add<GasRefillPanelBinding>(go, ("freeRefill", button("free")), ("buyRefill", button("buy")),
          ("watchVideo", button("watch")));
        p.show();
        p.initAdvanced(model);
        return p;
      }
      bool[] offers(GasRefillPanelBinding p) =>
        new[] { p.freeRefill, p.buyRefill, p.watchVideo }.Select(b => b.gameObject.activeSelf).ToArray();

      // With the third AdvancedSettings argument true and one use of fuel, the panel shows and
      // offers only the free refill. A full refill hides it again.
      var free = new AdvancedGameModel(new AdvancedSettings(3, 60.seconds(), true), RxVal.cached(false));
      free.useFuel();
      var freePanel = panel(free);
      Assert.True(freePanel.gameObject.activeSelf);
      Assert.Equal(new[] { true, false, false }, offers(freePanel));
      free.fullRefill();
      Assert.False(freePanel.gameObject.activeSelf);

      // With that argument false, the panel stays hidden while the tank is full. Once fuel is used
      // it offers buying and watching a video, not a free refill.
      var paid = new AdvancedGameModel(new AdvancedSettings(3, 60.seconds(), false), RxVal.cached(false));
      Assert.False(panel(paid).gameObject.activeSelf);
      paid.useFuel();
      var paidPanel = panel(paid);
      Assert.Equal(new[] { false, true, true }, offers(paidPanel));
    }
  }
}
