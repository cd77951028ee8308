using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens.Dialog;
using Code.Screens.Dialog;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using GoogleMobileAds.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>
  /// The game started as the host starts it (its scene, the loader), of a flavour, played by clicks through the event
  /// system: a fresh store account and ad network, and no open dialogs, as a new start of the game finds them.
  /// </summary>
  public abstract class MenuTest : EngineTest {
    /// <summary>
    /// Prefix of the main scene's screens; click and shown add it to any path that does not start
    /// with "Main/".
    /// </summary>
    protected const string S = "Main/screens/";
    protected const string worlds = S + "worldSelect/_worldsParent", carSelect = S + "_carSelectScreenPrefab(Clone)/",
      levels = S + "_levelSelectScreenPrefab(Clone)/levelSelectPanel/_buttonsParent",
      worldUnlock = S + "worldUnlock/", settings = S + "settings/";
    /// <summary>
    /// Null until the first start in a test; start reads that to know whether a run is being quit.
    /// </summary>
    protected Host.Game game;

    protected MenuTest() {
      // xUnit makes a new instance for each test, but these are statics that outlive it. So the
      // store account, ad server, offerwall counts, remote config and open dialogs are reset here,
      // before any start.
      StoreAccount.reset();
      AdMobServer.reset();
      (LORVARELAds.offerwallOffered, LORVARELAds.offerwallShows) = (Option<AdNetwork>.None, 0);
      // No remote config unless a test sets one before its start, as MoreGamesTests does.
      LORVARELGameLoader.remoteConfig = Option<string>.None;
      ((IList) typeof(ModalDialog).GetField("dialogList", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)).Clear();
      // the week's world, which the game reads once a run: a new player's (another test's week unlock stayed with it)
      static FieldInfo weekly(string name) => typeof(WorldUnlocker).GetField(name, BindingFlags.NonPublic | BindingFlags.Static)!;
      ((PrefVal<DateTime>) weekly("worldUnlockedTill").GetValue(null)).value = DateTime.Now.Date;
      ((PrefVal<int>) weekly("unlockedWorldIdx").GetValue(null)).value = 0;
      // and a new player's consent to data collection, which the framework also reads once a run
      com.beltelor.LORVARELGame.user_consent.GlobalConsent.dataCollectionAllowedGlobal.value = true;
    }

    public override void Dispose() {
      // start sets the flavour for each run; it is cleared here as the other statics are reset in
      // the constructor.
      Environment.SetEnvironmentVariable("KIDSRACER_FLAVOR", null);
      // a level still played ends with the test, as when the player leaves it (the play screen is a static, which
      // the next game's level scripts would find)
      foreach (var level in Assets.Code.Screens.PlayScreen.instance) level.Dispose();
      base.Dispose();
    }

    /// <summary>Starts the game (again, over what the last run saved): a returning player unless first, on an
    /// Android phone (billing and ads) when phone; built may change what the host built before the game starts.</summary>
    protected void start(string flavor = "fkrs", bool phone = false, bool first = false, Action built = null) {
      // Only a second start in the same test has a game to quit. PlayerPrefs are not touched, so
      // that start finds what the last one saved.
      if (game != null) EngineLoop.reset(); // quitting: the saved data stays
      // and so does the game's static cache of part models (it would give the last run's parts for the same guids)
      foreach (var part in new[] { typeof(AccessoryPartBinding), typeof(BodyPartBinding), typeof(WheelPartBinding) })
        ((IDictionary) typeof(CarPartModel<>).MakeGenericType(part).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static)!.GetValue(null)).Clear();
      Environment.SetEnvironmentVariable("KIDSRACER_FLAVOR", flavor);
      // Left as it is when not a phone, so a test may set EngineLoop.platform itself before start
      // (SettingsTests' theory).
      if (phone) EngineLoop.platform = RuntimePlatform.Android;
      // A returning player counts one session, set only when none is saved. A later start keeps
      // the saved count, and first = true leaves it at 0.
      if (!first && PlayerPrefs.GetInt("game-sessions", 0) == 0) PlayerPrefs.SetInt("game-sessions", 1);
      // The flavour variable is set above, before the game is built.
      game = new Host.Game(FKRsGeneratedBuildInfo.flavor);
      built?.Invoke(); // what the scene holds changed before the game starts
      // Fails the test here if the game never reaches its start.
      Assert.True(game.runUntilStarted());
    }

    protected void click(string path, int frames = 2) {
      // The path is the failure message.
      Assert.True(game.click(path.StartsWith("Main/") ? path : S + path), path);
      // Frames run after the click so the next assertion sees its effect; slower screen changes
      // pass more.
      game.frames(frames);
    }

    /// <summary>Clicks the shown object of the type (a screen cloned from its prefab), or its part at the sub-path.</summary>
    protected void click<T>(string sub = null, int frames = 2) where T : Component {
      // FindObjectOfType gives one shown object of the type. If none is shown this throws instead
      // of failing the assert.
      var t = UnityEngine.Object.FindObjectOfType<T>().transform;
      Assert.True(game.click((sub == null ? t : t.Find(sub)).gameObject), $"{typeof(T).Name} {sub}");
      game.frames(frames);
    }

    /// <summary>Whether the object at the path is shown (active in the scene).</summary>
    protected static bool shown(string path) => GameObject.Find(path.StartsWith("Main/") ? path : S + path) != null;

    /// <summary>Clicks the i-th of the buttons under the path (the levels), or its part at the sub-path.</summary>
    protected void click(string parent, int i, string sub = null, int frames = 2) {
      // GetChild throws for an index past the children; Find gives null for a wrong sub-path.
      var t = GameObject.Find(parent).transform.GetChild(i);
      Assert.True(game.click((sub == null ? t : t.Find(sub)).gameObject), $"{parent} #{i}");
      game.frames(frames);
    }

    /// <summary>
    /// A world button takes the click on its "background" child.
    /// </summary>
    protected void clickWorld(int i) => click(worlds, i, "background");

    /// <summary>Clicks the open dialog's button of that label, once the dialog has come in.</summary>
    protected void dialog(string button) {
      // The dialog animates in for 30 frames before the button is looked for, and out for 30
      // after.
      game.frames(30);
      // The last one found is taken, as dialogText takes the last dialog for the one on top.
      var b = UnityEngine.Object.FindObjectsOfType<DialogButton>().LastOrDefault(d => d.text.text == button);
      Assert.True(b != null, $"no dialog button {button}");
      // Unlike click, the result of this click is not asserted.
      game.click(b.clickForwarder.gameObject);
      game.frames(30);
    }

    /// <summary>The text of the dialog on top, or null.</summary>
    protected static string dialogText =>
      UnityEngine.Object.FindObjectsOfType<Assets.Code.Screens.DialogBinding>().Select(d => get<Text>(d, "_text").text)
        .LastOrDefault();

    /// <summary>Answers the parental gate's question (N x 5), rightly or not.</summary>
    protected void gate(bool right = true) {
      Assert.Equal("ParentalGate", game.screen);
      // The question's first word is N: for "4 x 5" the answer is "20". int.Parse throws if the
      // text does not start with a number.
      var answer = (int.Parse(GameObject.Find(S + "parentalGate/questionText").GetComponent<Text>().text.Split(' ')[0]) * 5).ToString();
      var buttons = GameObject.Find(S + "parentalGate/grid").GetComponentsInChildren<ParentalButton>();
      // right = false takes the first button whose label is not the answer.
      game.click(buttons.First(b => (b.label.text == answer) == right).gameObject);
      game.frames(2);
    }

    /// <summary>The reported analytics events of a name, their Flurry parameters.</summary>
    protected IReadOnlyList<IReadOnlyDictionary<string, string>> events(string name) =>
      game.loader.analytics.reported.Where(e => e.eventName == name).Select(e => e.flurryParams).ToArray();

    protected const string playUI = S + "play/playUIParent/playUIPrefab(Clone)/";

    /// <summary>From the world select: the first world's car, its first level, played (the game starts its ads at
    /// the first level's load).</summary>
    protected void playFirstLevel() {
      clickWorld(0);
      click(carSelect + "carousel/gridPrefab(Clone)/buttonPrefab(Clone)");
      // 100 frames for the level to load.
      click(levels, 0, frames: 100);
      Assert.Equal("Play", game.screen);
    }

    /// <summary>Pauses the level and goes home, to the start screen.</summary>
    protected void home() {
      click(playUI + "_pauseButton", 20);
      click(playUI + "_prefab(Clone)/_home", 50);
      Assert.Equal("Start", game.screen);
    }

    /// <summary>The car crosses the level's finish line.</summary>
    protected void finishLevel() {
      var car = Assets.Code.Screens.PlayScreen.instance.get.car.body;
      var line = GameObject.Find("Level/Finish");
      // The body is moved, not driven, so the trigger is sent by hand after a frame.
      car.transform.position = line.transform.position; // driven there
      game.frames(2);
      car.SendMessage("OnTriggerEnter2D", line.GetComponent<Collider2D>());
      // 300 frames for the finish screen to come in.
      game.frames(300);
      Assert.Equal("LevelFinished", game.screen);
    }

    protected void gotoWorldSelect() {
      click("start/_start", 30); // the daily reward's collect button grows in
      // The daily reward shows only at the day's first start; collecting it takes 200 frames.
      if (game.screen == "DailyReward") click("_prefab(Clone)/collect", 200);
      Assert.Equal("WorldSelect", game.screen);
    }
  }
}
