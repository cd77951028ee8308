using Assets.Code.Pony;
using UnityEngine;
using Xunit;

namespace Game.Tests.Menus {
  /// <summary>Job 22: the pony game's play leads to the dress-up, where the pony wears an open item (kept over a
  /// restart) and a locked one asks for a video first; the dress-up is there again after a level.</summary>
  public class PonyTests : Play.PlayTest {
    const string items = "ponyScreenPrefab(Clone)/itemsPanel";

    /// <summary>
    /// The panel's children are the items, in their order.
    /// </summary>
    GameObject item(int i) => GameObject.Find(items).transform.GetChild(i).gameObject;

    /// <summary>
    /// An item is worn when its _equipped marker is active.
    /// </summary>
    static bool worn(GameObject item) => get<GameObject>(item.GetComponent<PonyItemButton>(), "_equipped").activeSelf;

    [Fact]
    public void theDressUpPutsOnAnOpenItemForGoodAndALockedOneAsksForAVideo() {
      start("pony");
      click("start/_start");
      Assert.Equal("PonyCustomize", game.screen);
      Assert.True(game.click(item(0)));
      Assert.True(worn(item(0)));
      Assert.True(game.click(item(3))); // the fourth is locked
      Assert.Equal("Watch a video and get this item for free?", dialogText);
      dialog("No, thanks");
      // Refusing the video leaves the locked item off.
      Assert.False(worn(item(3)));

      // A second start over the saved data: item 0 is still worn.
      start("pony");
      click("start/_start");
      Assert.True(worn(item(0)));
      Assert.True(game.click("ponyScreenPrefab(Clone)/play"));
      Assert.Equal("LevelSelect", game.screen);
    }

    [Fact]
    public void afterALevelHomeAndPlayLeadToTheDressUpAgain() {
      startLevel("pony");
      home();
      click("start/_start");
      Assert.Equal("PonyCustomize", game.screen);
      Assert.True(game.click(item(1)));
      Assert.True(worn(item(1)));
    }
  }
}
