using Assets.Code;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.ScreenElements;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Purchases;
using System;
using System.Collections;
using System.Reflection;
using Object = UnityEngine.Object;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Currency;
using Assets.Code.MiniGames;
using Assets.Code.Screens.puzzle;
using com.beltelor.TLPLib.Data;
using Assets.Code.Screens.Lottery;
using Assets.Code.Screens.MoreGames;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host {
  /// <summary>What the menu screens hold in Unity beyond blank placeholders: the images the game makes buttons of
  /// take clicks.</summary>
  public static partial class Scene {
    static partial void menus(GameFlavor flavor, Main main, DataForGameType data, Placeholders placeholders) {
      if (data is DataForGameTypeFKR) // a second world, locked, which its unlock screen sells
        data.worlds = new[] { data.worlds[0], world(2, data.transform, placeholders) };
      // The subscription plans asset: plan 2's code default (Unlimited) is a period the plan's button cannot show
      // (it throws), so the asset holds one it shows.
      set(get<SubscriptionPlan>(data.gameIAPs.subscriptionPlans, "_plan2"), "_googlePlayBillingPeriod",
        SubscriptionIAP.GooglePlay.BillingPeriod.Quarterly);
      data.gamePrefabs.dialogPrefab.gameObject.AddComponent<RectTransform>(); // a UI window, sized when shown
      if (data is DataForGameTypeFKR) { // the second world has two cars more, locked: the car unlock slot offers them
        var cars = Resources.Load<CarsGroup>("World Cars/world2");
        var first = cars.cars[0];
        set(cars, "_cars", new[] { first, lockedCar(first, 2), lockedCar(first, 3) });
        set(data.worlds[1], "_unlockedCars", 1);
      }
      // The settings screen's notifications toggle (a script placed in the screen, which no field names).
      var toggle = Placeholders.child("notifications", get<SettingsScreen>(main.screens, "settings").transform);
      var notifications = toggle.AddComponent(typeof(Main).Assembly.GetType("Assets.Code.Screens.Bindings.LocalNotificationsToggle"));
      placeholders.fill(notifications, toggle.transform, depth);
      placeholders.clickable(toggle);
      main.backgroundAudio.loop = true; // each world's backdrop (a picture) and its music, a minute long
      foreach (var world in data.worlds) {
        set(world.commonParams.backgroundEither, "_isA", true);
        get<Sprite>(world.commonParams.backgroundEither, "_a").name = "backdrop " + world.prefix;
        var music = world.commonParams.backgroundMusic;
        set(music, "_isSome", true);
        set(music, "_value", AudioClip.Create("music " + world.prefix, 44100 * 60, 2, 44100, false));
      }
      if (data is DataForGameTypeFKR fkr) {
        shop(fkr.currencyModule, placeholders);
        miniGames(fkr, placeholders);
        garage(fkr, placeholders);
      }
      if (data is DataForGameTypePony pony) { // the dress-up's tab has four items in one colour; its items in a row
        var screen = pony.ponyScreenPrefab;
        screen.colorTabData.Add(new PonyCustomizeScreen.ColorTabData());
        var items = get<List<PonyCustomizeScreen.ItemData>>(get<IList>(screen, "tabsData")[0], "items");
        items.AddRange(new[] { 1, 2, 3, 4 }.Select(n => new PonyCustomizeScreen.ItemData {
          name = "bow" + n, additionalNames = new string[0], atlasRegion = ""
        }));
        placeholders.spot(screen.itemsPanel);
        screen.itemsPanel.gameObject.AddComponent<Row>();
        placeholders.clickable(screen.itemButtonPrefab.gameObject);
      }
      // the more games list's content lies in its mask (the scroll view's viewport), where its games (UI places) show
      var moreGames = get<LORVARELMoreGamesScreen>(data.tryMoreGamesLORVARELModule, "moreGamesScreen");
      var list = get<DynamicVerticalLayout>(moreGames, "dynamicLayout");
      get<RectTransform>(list, "_container").position = get<RectTransform>(list, "_maskRect").position;
      get<GamePlaceBinding>(moreGames, "prefabBinding").gameObject.AddComponent<RectTransform>();
      var gate = get<ParentalGateScreen>(main.screens, "parentalGate"); // the answers in a row
      placeholders.spot(get<GameObject>(gate, "grid").transform);
      get<GameObject>(gate, "grid").AddComponent<Row>();
      placeholders.clickable(get<ParentalButton>(gate, "button").gameObject);
      var worldSelect = get<WorldSelectScreen>(main.screens, "worldSelect");
      get<RectTransform>(worldSelect, "_worldsParent").gameObject.AddComponent<Row>(); // a button a world, in a row
      placeholders.clickable(get<Component>(get<WorldButton>(worldSelect, "_worldButtonPrefab"), "background").gameObject);
      foreach (var world in data.worlds)
        if (world.carSelectScreenPrefab is CarSelectScreenNormal carSelect) // both kinds have a car button
          placeholders.clickable(get<CarButton>(carSelect, "buttonPrefab").gameObject);
      foreach (var world in data.worlds)
        if (world.finishScreenPrefab is LevelFinishedScreenBase finish) grouped(finish);
      foreach (var world in data.worlds)
        foreach (var panel in world.levelSelectScreenPrefab.GetComponentsInChildren<LevelSelectPanelBase>(true)) {
          var buttons = get<Transform>(panel, "_buttonsParent"); // the level buttons in a row
          placeholders.spot(buttons);
          buttons.gameObject.AddComponent<Row>();
          var button = get<LevelButtonBase>(panel, "_buttonPrefab");
          placeholders.clickable(button.gameObject);
          if (flavor == GameFlavor.ADVANCED) { // the map's buttons: the world's levels on one background
            set(button, "levelsPerWorld", world.numberOfLevels);
            set(button, "backgrounds", new[] { new Sprite { name = "map " + world.prefix } });
          }
          if (world.levelSelectScreenPrefab is LevelSelectScreenAdvanced advanced) // the level's play button
            placeholders.clickable(get<LevelInfoPanelBinding>(advanced, "levelInfoPanel").playButton);
        }
      menuParts(main, data, placeholders);
    }

    /// <summary>The finish screen's buttons are in the group that shows them.</summary>
    static void grouped(LevelFinishedScreenBase finish) {
      foreach (var button in new[] { "_home", "_restart", "_next", "_levelSelect", "_carSelect" })
        get<Component>(finish, button).transform.SetParent(get<GameObject>(finish, "_buttons").transform, true);
    }

    /// <summary>The coin shop's two packs (and the dialog's buttons for them), the lottery's three boxes, the coins
    /// view's and the lottery button's clicks.</summary>
    static void shop(CurrencyModule currency, Placeholders placeholders) {
      get<List<VirtualCurrencyIAP>>(currency, "_buyCoins").AddRange(new[] {
        new VirtualCurrencyIAP(new IAPListing { title = "1000 coins" }, new Price(99), "coins_1000", Option<SweetPricingGroup>.None, 1000),
        new VirtualCurrencyIAP(new IAPListing { title = "5000 coins" }, new Price(399), "coins_5000", Option<SweetPricingGroup>.None, 5000)
      });
      var dialog = currency.buyCoinsDialog.prefab;
      set(dialog, "_coinPacks", new[] { 0, 1 }.Select(_ =>
        (BuyCoinsDialogBinding.CoinPackButton) placeholders.blank(null, typeof(BuyCoinsDialogBinding.CoinPackButton), dialog.transform, depth)
      ).ToArray());
      var lottery = currency.lotteryScreen.prefab;
      set(lottery, "_boxes", new[] { 1, 2, 3 }.Select(n => {
        var box = (LotteryBoxBinding) prefab(typeof(LotteryBoxBinding), "box" + n, lottery.transform);
        placeholders.clickable(box.box);
        return box;
      }).ToArray());
      placeholders.clickable(currency.lotteryButton.prefab.gameObject);
    }

    /// <summary>The car customization (the garage): its screen, two hats sold for every car, and a spot for a hat on
    /// the second world's cars (those of the first have none: they go straight to the levels).</summary>
    static void garage(DataForGameTypeFKR data, Placeholders placeholders) {
      var hats = ScriptableObject.CreateInstance<AccessoryType>();
      placeholders.fill(hats, null, depth);
      set(hats, "_partTitle", "Hats");
      foreach (var car in Resources.Load<CarsGroup>("World Cars/world2").cars) {
        var group = new CarSprites.AccessoryPlacementGroup {
          defaultPart = new CarSprites.UnityOptionAccessoryCarPartBinding(Option<AccessoryPartBinding>.None),
          defaultColor = new UnityOptionColorData(Option<ColorData>.None), placements = new[] {
          new CarSprites.AccessoryPlacementGroup.Placement { type = hats, placementSpots = new[] { Placeholders.child("hat", car.sprites.transform).transform } }
        } };
        placeholders.fill(group, car.sprites.transform, depth);
        set(car.sprites, "_accessoryPlacementsGroups", new[] { group });
      }
      var parts = ScriptableObject.CreateInstance<CarPartGroup>();
      set(parts, "_parts", new[] { 1, 2 }.Select(n => {
        var hat = ScriptableObject.CreateInstance<AccessoryPartBinding>();
        hat.name = "hat " + n;
        placeholders.fill(hat, null, depth);
        set(hat, "_type", hats);
        var looks = ScriptableObject.CreateInstance<CarPartSpritesReference>();
        placeholders.fill(looks, null, depth);
        ResourceFolder.put("CarParts/" + hat.guid, looks);
        return (CarPartBinding) hat;
      }).ToArray());
      ResourceFolder.put("CustomizableCarParts", parts);
      var customization = new CustomizationData();
      var prefabs = ScriptableObject.CreateInstance<CarCustomizationPrefabs>();
      placeholders.fill(prefabs, null, depth);
      set(customization, "_customizationPrefabs", prefabs);
      some(data, "_customizableCarData", customization);
    }

    /// <summary>A car like the first one (its assets, and looks of its own like the first's), another one to unlock.</summary>
    static CarBinding lockedCar(CarBinding first, int n) {
      var car = Object.Instantiate(first);
      set(car, "_sprites", Object.Instantiate(first.sprites, first.sprites.transform.parent));
      set(car, "_title", first.title + "." + n);
      set(car, "_uniqueIdentifier", first.uniqueIdentifier + "." + n);
      ResourceFolder.put("CarAssets/" + car.uniqueIdentifier, Resources.Load<Object>("CarAssets/" + first.uniqueIdentifier));
      return car;
    }
  }
}
