/*
 * Drives the garage's part list items through their refresh objects. A select item is checked for
 * its price text, its lock rows and their heights as ad availability changes, the sprites loaded
 * through an asset loader and laid on the item's visuals layer, and the click actions it reports.
 * A remove item is checked for how its canvases change sorting layers and how it scales up and
 * back as the reactive button state toggles selection. Both items are built by one helper that
 * fills every shared field and places the item in a list ahead of a sibling.
 */
using System.Collections.Generic;
using Assets.Code.Cars.Customizable;
using Assets.Code.Screens.CarCustomization;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.sorting_layer;
using com.beltelor.TLPLib.Filesystem;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.ResourceReference;
using Smooth.Dispose;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using ButtonState = Assets.Code.Screens.CarCustomization.CarPartListItemBase.RefreshInit.ButtonStateData;
using Select = Assets.Code.Screens.CarCustomization.CarPartListItemSelect;

namespace Game.Tests.Screens {
  /// <summary>
  /// Job 21: the garage's part list items: a part's item shows its price and lock, loads the part's sprites, reports
  /// its buttons, and grows and lifts its layers while selected; the remove item reports its click.
  /// </summary>
  public class GarageListItemTests : EngineTest {
    /// <summary>
    /// Builds a sorting-layer reference by writing its private name and order fields, since the
    /// asserts read both back from canvases and renderers.
    /// </summary>
    static SortingLayerReference layer(string name, int order) {
      var l = ScriptableObject.CreateInstance<SortingLayerReference>();
      set(l, "_sortingLayerName", name);
      set(l, "_orderInLayer", order);
      return l;
    }

    /// <summary>
    /// The height is set through sizeDelta so the tests can read it back from rect.height, as the
    /// locked-selected row's 150 and 100 show.
    /// </summary>
    static RectTransform rect(string name, Transform parent, float height = 100) {
      var rt = new GameObject(name).AddComponent<RectTransform>();
      rt.SetParent(parent, false);
      rt.sizeDelta = new Vector2(100, height);
      return rt;
    }

    /// <summary>
    /// Calls the forwarder's pointer handler directly with an empty event instead of routing input
    /// through an event system.
    /// </summary>
    static void click(UIClickForwarder button) => button.OnPointerClick(new PointerEventData());

    /// <summary>An item under a list with another item after it; its canvases by layer.</summary>
    static T item<T>(out Canvas background, out Canvas visuals, params (string, object)[] fields) where T : CarPartListItemBase {
      // The "next" sibling leaves the item at index 0 of the list, so a later check can see
      // selection move it to the end.
      var list = new GameObject("list").transform;
      var go = inactive("item");
      go.transform.SetParent(list);
      new GameObject("next").transform.SetParent(list);
      var baseRect = rect("base", go.transform);
      background = new GameObject("background").AddComponent<Canvas>();
      visuals = new GameObject("visuals").AddComponent<Canvas>();
      // Each layer has a selected twin with the same order, so a selection change is seen as a
      // change of layer name alone.
      var all = new List<(string, object)>(fields) {
        ("baseRect", baseRect), ("setPartGO", new GameObject("set")), ("coloredBackgroundGO", new GameObject("colored")),
        ("backgroundLayer", layer("Back", 1)), ("selectedBackgroundLayer", layer("SelectedBack", 1)),
        ("foregroundLayer", layer("Front", 3)), ("selectedForegroundLayer", layer("SelectedFront", 3)),
        ("visualsLayer", layer("Visuals", 2)), ("selectedVisualsLayer", layer("SelectedVisuals", 2)),
        ("backgroundCanvases", new[] { background }), ("midleLayerCanvases", new[] { visuals }),
        ("foregroundCanvases", new Canvas[0])
      };
      // The object stays inactive until every field is written, so the component only starts once
      // it is fully configured.
      var c = add<T>(go, all.ToArray());
      go.SetActive(true);
      return c;
    }

    [Fact]
    public void aPartsItemShowsPriceAndLockLoadsTheSpritesAndReportsItsButtons() {
      var sprites = new GameObject("wheel sprites").AddComponent<CarPartSpritesBase>();
      var spriteRenderer = new GameObject("rim").AddComponent<SpriteRenderer>();
      spriteRenderer.transform.SetParent(sprites.transform);
      // Registers the prefab under the folder path the loader builds from its name and folder, so
      // loading needs no real asset.
      ResourceFolder.put("parts/wheel", sprites);
      var loader = new AssetLoader<CarPartSpritesBase>("wheel", "parts", new PathStr("Assets/Resources/parts"));

      var forwarders = new Dictionary<string, UIClickForwarder>();
      UIClickForwarder button(string name) => forwarders[name] = new GameObject(name).AddComponent<UIClickForwarder>();
      var root = new GameObject("root").transform;
      var price = new GameObject("price").AddComponent<Text>();
      var item = item<Select>(out _, out _,
        ("lockedGO", rect("locked", root)), ("lockedSelectedGO", rect("lockedSelected", root, 150)),
        ("_unlockWithAdGO", rect("ad", root, 50)), ("_visualsParentShadowed", rect("shadowed", root)),
        ("_visualsParentBig", rect("big", root)), ("_selectClick", button("select")),
        ("_unlockWithCoins", button("coins")), ("_unlockWithAd", button("ad")), ("priceText", price));
      var init = new Select.Init(item, ScriptableObject.CreateInstance<CarMaterialFactory>());
      // The first flag of the button state is off, which leaves the item unselected and locked.
      var state = RxRef.a(new ButtonState(false, false, false));
      var adAvailable = RxRef.a(true);
      var clicks = new List<Select.ButtonAction>();
      var released = 0;
      var refresh = new Select.Init.RefreshInit(
        new Disposable<Select.Init>(init, _ => released++), loader, F.none<ColorData>(), state, adAvailable, 120,
        (action, rt) => clicks.Add(action)
      );

      // The price passed to RefreshInit, 120, is shown as text at once.
      Assert.Equal("120", price.text);
      var lockedSelected = get<RectTransform>(item, "lockedSelectedGO");
      Assert.True(get<RectTransform>(item, "lockedGO").gameObject.activeSelf);
      Assert.False(lockedSelected.gameObject.activeSelf);
      Assert.Equal(150, lockedSelected.rect.height);
      adAvailable.value = false;
      Assert.False(get<RectTransform>(item, "_unlockWithAdGO").gameObject.activeSelf);
      // Hiding the ad row shrinks the locked-selected row from 150 to 100, by the ad row's height
      // of 50.
      Assert.Equal(100, lockedSelected.rect.height);

      // The sprites load asynchronously: the first call reports them not ready, and after two
      // frames the element can be set up.
      Assert.False(refresh.tryInitElement());
      frames(2);
      Assert.True(refresh.tryInitElement());
      var shown = get<RectTransform>(item, "_visualsParentShadowed").GetComponentInChildren<CarPartSpritesBase>();
      // The item shows its own copy of the loaded prefab, scaled to 50, rather than the registered
      // object.
      Assert.NotSame(sprites, shown);
      near(Vector3.one * 50, shown.transform.localScale);
      var rim = shown.GetComponentInChildren<SpriteRenderer>();
      // The copy's renderers are moved onto the unselected visuals layer at order 3.
      Assert.Equal(3, rim.sortingOrder);
      Assert.Equal(SortingLayer.NameToID("Visuals"), rim.sortingLayerID);

      foreach (var name in new[] { "select", "coins", "ad" }) click(forwarders[name]);
      // Each button reports its own action in click order.
      Assert.Equal(new[] { Select.ButtonAction.Select, Select.ButtonAction.BuyWithCoins, Select.ButtonAction.BuyWithAd }, clicks);
      state.value = new ButtonState(true, false, false);
      // Once selected, the locked-selected row shows and the renderers switch to the selected
      // visuals layer.
      Assert.True(lockedSelected.gameObject.activeSelf);
      Assert.Equal(SortingLayer.NameToID("SelectedVisuals"), rim.sortingLayerID);
      click(forwarders["select"]);
      // A select click on an item that is already selected reports nothing, so the count stays at
      // 3.
      Assert.Equal(3, clicks.Count);

      refresh.Dispose();
      // Disposing the refresh releases the wrapped Init exactly once.
      Assert.Equal(1, released);
      frames(1);
      // The shown copy is destroyed, which Unity only makes visible on the next frame.
      Assert.True(shown == null);
    }

    [Fact]
    public void aSelectedItemComesToTheFrontGrowsAndLiftsItsLayersDeselectedItShrinksBack() {
      var button = new GameObject("remove").AddComponent<UIClickForwarder>();
      var item = item<CarPartListItemRemove>(out var background, out var visuals, ("_selectButton", button));
      // The remove item starts unselected, with its other two flags set.
      var state = RxRef.a(new ButtonState(false, true, true));
      var clicks = 0;
      var refresh = new CarPartListItemRemove.RefreshInit(
        new Disposable<CarPartListItemRemove>(item, _ => { }), state, () => clicks++
      );
      // Unselected, each canvas sits on its layer's unselected twin at that layer's order.
      Assert.Equal("Back", background.sortingLayerName);
      Assert.Equal(2, visuals.sortingOrder);
      Assert.True(get<GameObject>(item, "setPartGO").activeSelf);
      click(button);
      Assert.Equal(1, clicks);

      state.value = new ButtonState(true, true, true);
      // Selecting moves the item after its sibling, to the end of the list, so it draws in front
      // of it.
      Assert.Same(item.transform, item.transform.parent.GetChild(1));
      Assert.Equal("SelectedBack", background.sortingLayerName);
      Assert.Equal("SelectedVisuals", visuals.sortingLayerName);
      seconds(0.32f);
      // After about 0.32 s the selected item has grown to 1.2.
      near(Vector3.one * 1.2f, refresh.rectTransform.localScale);
      state.value = new ButtonState(false, true, true);
      Assert.Equal("Back", background.sortingLayerName);
      seconds(0.32f);
      near(Vector3.one, refresh.rectTransform.localScale);

      state.value = new ButtonState(true, true, true);
      seconds(0.1f);
      refresh.Dispose();
      // Disposing partway through the grow puts the scale straight back to one.
      near(Vector3.one, refresh.rectTransform.localScale);
    }
  }
}
