/*
 * Checks a mining tool's upgrade model: the level it is on, each level's value and price, how the
 * level is saved, and how the shop tile shows it. pickaxe builds an asset with a start value and
 * priced levels, and UpgradeModel.a gives the model for an asset. toGeneric wraps that model in
 * the shop's general view, which shares the same current level. Where EngineLoop.reset is followed
 * by a new model for an asset of the same type, the test is checking that the reached level was
 * saved.
 */
using System.Collections.Generic;
using Assets.Code.Blocks;
using Code.Blocks;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.sorting_layer;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.Blocks {
  public class UpgradeTests : EngineTest {
    /// <summary>
    /// A level's value: its mining speed multiplier, plus a sprite named after the multiplier so
    /// each level's picture can be told apart.
    /// </summary>
    static MiningSpeedData speed(float multiplier) {
      var data = new MiningSpeedData();
      set(data, "_miningSpeedMultiplier", multiplier);
      set(data, "_visual", new Sprite { name = $"speed {multiplier}" });
      return data;
    }

    /// <summary>A pickaxe asset as set up in the editor: a start value and two levels to buy.</summary>
    static UpgradablePickaxe pickaxe(int levelCount = 2) {
      var asset = ScriptableObject.CreateInstance<UpgradablePickaxe>();
      var levels = new List<MiningSpeedDataWithPrice>();
      // Level i gets multiplier 0.8 - 0.2i and price 100(i + 1); with two levels that is 0.8 for
      // 100, then 0.6 for 200.
      for (var i = 0; i < levelCount; i++) levels.Add(new MiningSpeedDataWithPrice(speed(0.8f - i * 0.2f), 100 * (i + 1)));
      set(asset, "_initialValue", speed(1));
      set(asset, "_levels", levels.ToArray());
      return asset;
    }

    [Fact]
    public void anUpgradeGivesEachLevelsValueAndNextPriceStopsAtTheLastLevelAndIsKept() {
      var asset = pickaxe();
      var model = UpgradeModel.a(asset);
      var level = model.currentLevel.value;
      Assert.Equal(0, level.levelIndex);
      // Level 0 is the asset's initial value itself, and its next price is the first bought
      // level's 100.
      Assert.Same(asset.initialValue, level.data);
      Assert.Equal(F.some(100), level.nextLevelPrice);

      model.upgrade();
      level = model.currentLevel.value;
      Assert.Equal(1, level.levelIndex);
      Assert.Equal(0.8f, level.data.miningSpeedMultiplier);
      Assert.Equal(F.some(200), level.nextLevelPrice);

      model.upgrade();
      // The third upgrade runs past the two levels, so the index stays 2 and no next price is
      // offered.
      model.upgrade(); // past the last level: refused
      level = model.currentLevel.value;
      Assert.Equal(2, level.levelIndex);
      // near is used because 0.8 - 0.2 in floats is not exactly 0.6.
      near(0.6f, level.data.miningSpeedMultiplier);
      Assert.True(level.nextLevelPrice.isNone);

      EngineLoop.reset();
      // A fresh model for a pickaxe asset, made after the reset, starts at the level reached
      // before.
      Assert.Equal(2, UpgradeModel.a(asset).currentLevel.value.levelIndex);
    }

    [Fact]
    public void theShopsGeneralViewSharesTheLevelAndAToolsUpgradeIsLockedUntilTheToolIsOwned() {
      MiningToolsTests.noTools();
      var asset = pickaxe();
      var model = UpgradeModel.a(asset);
      // The general view wraps the same model, so an upgrade made through it shows up in the
      // model's own level.
      var shopView = model.toGeneric(Upgradable.toGeneric<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(asset));
      var seen = new List<ushort>();
      // The subscriber records level 0 when it subscribes and 1 after the upgrade, which the check
      // for { 0, 1 } relies on.
      model.currentLevel.subscribe(NoOpDisposableTracker.instance, l => seen.Add(l.levelIndex));

      // Because noTools emptied the owned set, the pickaxe upgrade is locked until a pickaxe is
      // added.
      Assert.False(shopView.upgradable.isUnlocked());
      MiningTools.addItem(MiningTools.MiningTool.Pickaxe);
      Assert.True(shopView.upgradable.isUnlocked());
      Assert.Equal(F.some(100), shopView.currentLevel.value.nextLevelPrice);

      shopView.upgrade();
      Assert.Equal(new ushort[] { 0, 1 }, seen);
      Assert.Same(model.currentLevel.value.data, shopView.currentLevel.value.data);
      Assert.Equal(F.some(200), shopView.currentLevel.value.nextLevelPrice);

      // another tool keeps its own level
      Assert.Equal(0, UpgradeModel.a(ScriptableObject.CreateInstance<UpgradableAxe>()).currentLevel.value.levelIndex);
    }

    [Fact]
    public void aSavedLevelPastTheLevelsTheGameNowHasShowsTheLastOneAndBuysNoMore() {
      // Three upgrades save level 3. After the reset, a one-level asset gives a model whose saved
      // index is past the levels it has.
      var model = UpgradeModel.a(pickaxe(levelCount: 3));
      for (var i = 0; i < 3; i++) model.upgrade();
      EngineLoop.reset();

      var fewer = pickaxe(levelCount: 1);
      var restarted = UpgradeModel.a(fewer);
      // This upgrade is refused: the index stays 3, the data is the last (and only) level's, and
      // no price is offered.
      restarted.upgrade();
      var level = restarted.currentLevel.value;
      Assert.Equal(3, level.levelIndex);
      Assert.Same(fewer.levels[0].data, level.data);
      Assert.True(level.nextLevelPrice.isNone);
    }
  
    [Fact]
    public void theShopTileShowsTheLevelsPictureAndColourGreysALockedToolAndGrowsWhenSelected() {
      MiningToolsTests.noTools();
      var asset = pickaxe();
      var model = UpgradeModel.a(asset);
      var shopView = model.toGeneric(Upgradable.toGeneric<MiningSpeedData, MiningSpeedDataWithPrice, UpgradeDataWithVisual>(asset));

      // The tile is built inactive with its image, round and square borders, down-scaler and click
      // forwarder, and activated before Init binds it.
      var go = inactive("tile");
      SuperOutline border(string name) {
        var child = new GameObject(name);
        child.transform.SetParent(go.transform);
        return child.AddComponent<SuperOutline>();
      }
      var image = add<Image>(go);
      var (round, square) = (border("round"), border("square"));
      var downScale = add<UIDownScale>(go);
      var backing = add<MinecraftUpgradeBinding>(go,
        ("_itemImage", image), ("roundBorder", round), ("squareBorder", square),
        ("_clickForwarder", add<UIClickForwarder>(go)), ("uiDownScale", downScale),
        ("canvasSortingLayer", add<CanvasSortingLayer>(go))
      );
      go.SetActive(true);
      var colors = ScriptableObject.CreateInstance<MinecraftColorsSO>();
      var selected = RxRef.a(false);
      // Init binds the tile to the view's level, the unlocked check and the selected flag. The
      // checks below see each later change without another call.
      new MinecraftUpgradeBinding.Init(
        backing, shopView.currentLevel, false, selected, colors, shopView.upgradable, new DisposableTracker(),
        RxVal.cached(ScriptableObject.CreateInstance<SortingLayerReference>())
      );

      // With no pickaxe owned, the picture is greyed with toolLocked, and at level 0 only the
      // round border is shown, in the level 0 colour.
      Assert.Same(asset.initialValue.visual, image.sprite);
      Assert.Equal(colors.toolLocked, image.color);
      Assert.True(round.gameObject.activeSelf);
      Assert.False(square.gameObject.activeSelf);
      Assert.Equal(colors.upgradeLevel0, round.effectColor);

      // Owning the pickaxe turns the picture to toolUnlocked, and upgrading to level 1 swaps in
      // that level's sprite and gives the square border the level 1 colour.
      MiningTools.addItem(MiningTools.MiningTool.Pickaxe);
      shopView.upgrade();
      Assert.Equal(colors.toolUnlocked, image.color);
      Assert.Same(asset.levels[0].data.visual, image.sprite);
      Assert.Equal(colors.upgradeLevel1, square.effectColor);

      // Selecting grows the tile to 1.1 in x and y, turns off the down-scaler and gives the round
      // border the selected colour. Unselecting restores scale 1 and the level colour.
      selected.value = true;
      near(new Vector3(1.1f, 1.1f, 1), go.transform.localScale);
      Assert.False(downScale.enabled);
      Assert.Equal(colors.selectedUpgrade, round.effectColor);
      selected.value = false;
      near(Vector3.one, go.transform.localScale);
      Assert.Equal(colors.upgradeLevel1, round.effectColor);
    }
  }
}
