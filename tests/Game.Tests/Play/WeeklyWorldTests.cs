using System.Linq;
using Assets.Code;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests.Play {
  public class WeeklyWorldTests : PlayTest {
    // Jobs 39 and 10: with three worlds, each week one world after the first is open till Friday: its button on the
    // world select shows the time left and leads to its cars; the next world's button shows its lock, and a car drives
    // by; a reminder in the next world's words is due when it opens
    [Fact]
    public void thisWeeksWorldIsOpenTillFridayAndItsButtonShowsTheTimeLeft() {
      start(built: () => {
        var main = game.loader.GetComponent<Main>();
        // A third world is added, so there is a world after the first to open each week.
        Host.Scene.addWorld(main.gameData);
        set(get<WorldButton>(get<WorldSelectScreen>(main.screens, "worldSelect"), "_worldButtonPrefab"), "carAnimationDuration", 3f); // a locked world's car drives by
      });
      gotoWorldSelect();
      // 100 frames let the world buttons finish setting up before they are read.
      game.frames(100);
      WorldButton button(int i) => GameObject.Find(worlds).transform.GetChild(i).GetComponent<WorldButton>();
      // A part may be a GameObject or a component. Anything else counts as not shown.
      bool shows(int i, string part) => get<Object>(button(i), part) switch {
        GameObject go => go.activeSelf, Component c => c.gameObject.activeSelf, _ => false
      };
      Assert.Equal((false, true, false), (shows(0, "timer"), shows(1, "timer"), shows(2, "timer")));
      // The time left shows as 1–7 days, as hours, or as a clock form such as 12:05.
      Assert.Matches(@"^[1-7] d$|^\d+ h$|^\d+:\d\d$", get<Text>(button(1), "timeText").text);
      Assert.Equal((false, false, true), (shows(0, "unlockLabel"), shows(1, "unlockLabel"), shows(2, "unlockLabel")));
      Assert.Same(game.loader.GetComponent<Main>().gameData.worlds[2].lockIcon, get<Image>(button(2), "lockImage").sprite);
      Assert.NotNull(button(2).GetComponentInChildren<CarSprites>());
      // Exactly one notification other than the daily reward must be scheduled.
      var reminder = LocalNotifications.createInstance().scheduled.Single(n => n.title != "Daily reward"); // next week's world
      Assert.Equal(("World 3 is open!", "Come and race in it."), (reminder.title, reminder.text));
      clickWorld(1);
      Assert.Equal("CarSelect", game.screen);
    }

    // The week's world goes round the worlds after the first; with two worlds or fewer there is none
    [Theory]
    [InlineData(0, 3, 1)]
    [InlineData(1, 3, 2)]
    [InlineData(2, 3, 1)]
    [InlineData(1, 2, -1)]
    public void theWeeksWorldGoesRoundTheWorldsAfterTheFirst(int current, int worlds, int next) =>
      Assert.Equal(next < 0 ? Option<int>.None : F.some(next), WorldUnlocker.nextWorldIdx(current, worlds));
  }
}
