using System.Linq;
using Assets.Code;
using Assets.Code.Cars.Customizable;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.CarCustomization;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.ScreenElements;
using Assets.Code.UI;
using com.beltelor.TLPLib.Components.ui;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host {
  /// <summary>What the menus' screens hold beyond host/Scene.Menus.cs: the settings' music toggle, About's
  /// data-collection toggle and the dialog's input placeholder take part; the garage's tabs take clicks, its tutorial
  /// holes do not, its parts list lies in its window and the hats come in two colours; the world select and the
  /// advanced level map scroll their buttons by the screen's borders (the canvas camera shows a world unit a pixel,
  /// as the event system takes the canvas).</summary>
  public static partial class Scene {
    static void menuParts(Main main, DataForGameType data, Placeholders placeholders) {
      var music = Placeholders.child("music", get<SettingsScreen>(main.screens, "settings").transform);
      placeholders.fill(music.AddComponent<MusicToggle>(), music.transform, depth);
      placeholders.clickable(music);
      placeholders.clickable(get<DataCollectionToggle>(get<AboutScreen>(main.screens, "aboutPrefab"), "dataCollection").gameObject);
      var input = get<InputField>(data.gamePrefabs.dialogPrefab, "_input");
      input.placeholder = Placeholders.child("placeholder", input.transform).AddComponent<Text>();
      input.placeholder.raycastTarget = false;

      main.canvasCamera.orthographic = true;
      main.canvasCamera.orthographicSize = Screen.height / 2f;
      main.canvasCamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -10);
      var worldSelect = get<WorldSelectScreen>(main.screens, "worldSelect");
      borderScrolling(get<ControllerScrollingGameObject>(worldSelect, "_controllerScrolling"), get<RectTransform>(worldSelect, "_worldsParent"));
      foreach (var world in data.worlds)
        if (world.levelSelectScreenPrefab is LevelSelectScreenAdvanced map) {
          var panel = map.GetComponentInChildren<LevelSelectPanelBase>(true);
          var buttons = get<Transform>(panel, "_buttonsParent").gameObject.AddComponent<RectTransform>();
          set(panel, "_buttonsParent", buttons);
          borderScrolling(get<ControllerScrollingGameObject>(map, "controllerScrolling"), buttons);
        }

      if (data is DataForGameTypeFKR fkr) foreach (var customization in fkr.customizationData) garageParts(customization, placeholders);
    }

    /// <summary>The screen's scrolling by its borders (a zone 100 px wide at each side) moves the list in a window two
    /// buttons wide.</summary>
    static void borderScrolling(ControllerScrollingGameObject scrolling, RectTransform list) {
      var borders = Placeholders.child("borders", scrolling.transform).AddComponent<BorderScrolling>();
      PointerHoverZoneBinding zone(string name, float x, float angle) {
        var rt = Placeholders.child(name, borders.transform).AddComponent<RectTransform>();
        (rt.pivot, rt.sizeDelta) = (new Vector2(0, .5f), new Vector2(100, Screen.height));
        rt.position = new Vector3(x, Screen.height / 2f);
        rt.localEulerAngles = new Vector3(0, 0, angle);
        var image = rt.gameObject.AddComponent<Image>();
        image.raycastTarget = false;
        var hover = rt.gameObject.AddComponent<PointerHoverZoneBinding>();
        set(hover, "image", image);
        set(hover, "hoverZone", rt);
        return hover;
      }
      set(borders, "backwardsHoverZone", zone("backward", 0, 0));
      set(borders, "forwardsHoverZone", zone("forward", Screen.width, 180));
      some(scrolling, "borderScrollingOpt", borders);

      var spacing = list.GetComponent<Row>().spacing;
      var window = Placeholders.child("window", list.parent).AddComponent<RectTransform>();
      (window.pivot, window.sizeDelta) = (new Vector2(0, .5f), new Vector2(2 * spacing, spacing));
      window.position = list.position - new Vector3(spacing / 2, 0);
      var scroll = window.gameObject.AddComponent<CustomScrollRect>();
      set(scroll, "content", list);
      set(scroll, "viewport", window);
      set(scroll, "vertical", false);
      set(scrolling, "objectToScroll", window.gameObject);
    }

    /// <summary>The garage's screen as its prefab holds it: its tabs take clicks, its tutorial holes show through
    /// (take none), its parts list lies at the top of its window (the scroll view's content), and each list item is a
    /// UI rectangle whose unlock buttons are on its locked-and-selected panel. The hats come in two colours, the
    /// second twice the price.</summary>
    static void garageParts(CustomizationData customization, Placeholders placeholders) {
      var screen = get<CarCustomizationScreen>(customization.customizationPrefabs, "_screenPrefab");
      foreach (var tab in new[] { "accessoriesButton", "wheelsButton", "bodyButton", "characterButton", "visualEffectsButton" })
        placeholders.clickable(get<Component>(screen, tab).gameObject);
      foreach (var hole in new[] { "_tutorialHole1", "_tutorialHole2" }) get<RectTransform>(screen, hole).GetComponent<Image>().raycastTarget = false;

      var layout = get<DynamicVerticalLayout>(screen, "partsLayout");
      var window = get<RectTransform>(layout, "_maskRect");
      window.sizeDelta = new Vector2(600, 700);
      var list = get<RectTransform>(layout, "_container");
      list.SetParent(window, false);
      (list.anchorMin, list.anchorMax, list.pivot, list.sizeDelta) = (new Vector2(0, 1), Vector2.one, new Vector2(.5f, 1), Vector2.zero);
      list.anchoredPosition = Vector2.zero;
      var scroll = get<ScrollRect>(layout, "_scrollRect");
      replace(scroll, "m_Content", list);
      replace(scroll, "m_Viewport", window);

      foreach (var item in new[] { "partLayoutItemPrefab", "tutorialFreeItemPrefab" }.Select(f => get<CarPartListItemSelect>(screen, f))) {
        rectangle(item, "baseRect");
        Transform part(string field) => get<Component>(item, field).transform;
        foreach (var (child, parent) in new[] {
          ("_unlockWithCoins", "lockedSelectedGO"), ("priceText", "_unlockWithCoins"),
          ("_unlockWithAdGO", "lockedSelectedGO"), ("_unlockWithAd", "_unlockWithAdGO")
        }) part(child).SetParent(part(parent), true);
      }
      rectangle(get<CarPartListItemRemove>(screen, "removeLayoutItemPrefab"), "baseRect");
      rectangle(get<VerticalLayoutSeparator>(screen, "separatorPrefab"), "baseTransform");

      var colours = new[] { ("red", Color.red, 1f), ("blue", Color.blue, 2f) }.Select(c => {
        var colour = ScriptableObject.CreateInstance<SingleColorData>();
        colour.name = c.Item1;
        placeholders.fill(colour, null, depth);
        set(colour.color, "_overlay", c.Item2);
        set(colour, "_coinPriceMultiplier", c.Item3);
        return colour;
      }).ToArray();
      var palette = ScriptableObject.CreateInstance<SingleColorPalette>();
      set(palette, "_colors", colours);
      foreach (var hat in Resources.Load<CarPartGroup>("CustomizableCarParts").parts)
        set(hat, "_colorPalettes", new ColorPalette[] { palette });
    }

    /// <summary>The item's own object is the UI rectangle its field names (in place of the field's placeholder).</summary>
    static void rectangle(Component item, string field) => replace(item, field, item.gameObject.AddComponent<RectTransform>());

    /// <summary>Sets the owner's field to the object, the placeholder it held gone.</summary>
    static void replace(object owner, string field, Component value) {
      Object.DestroyImmediate(get<Component>(owner, field).gameObject);
      set(owner, field, value);
    }
  }
}
