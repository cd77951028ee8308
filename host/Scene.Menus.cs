using Assets.Code;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Forwarded;
using Assets.Code.UI;
using UnityEngine;

namespace Host {
  /// <summary>What the menu screens hold in Unity beyond blank placeholders: the images the game makes buttons of
  /// take clicks.</summary>
  public static partial class Scene {
    static partial void menus(GameFlavor flavor, Main main, DataForGameType data, Placeholders placeholders) {
      var screens = main.screens;
      var worldButton = get<WorldButton>(get<WorldSelectScreen>(screens, "worldSelect"), "_worldButtonPrefab");
      placeholders.clickable(get<Component>(worldButton, "background").gameObject);
      foreach (var world in data.worlds)
        if (world.carSelectScreenPrefab is CarSelectScreen carSelect)
          placeholders.clickable(get<CarButton>(carSelect, "buttonPrefab").gameObject);
    }
  }
}
