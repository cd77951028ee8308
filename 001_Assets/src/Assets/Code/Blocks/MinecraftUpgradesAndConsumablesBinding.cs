/*
 * Builds the shop panel for tools and consumables. It instantiates one upgrade entry per tool and
 * per consumable from a prefab, and clicking any entry writes it into one shared reactive
 * selection. That selection drives the detail binding, the upgrade price label, whether the
 * purchase button is visible and each entry's sorting layer. When tutorial parameters are given, a
 * shop tutorial is bound to one consumable's entry, and its state moves the pointer hands, raises
 * sorting layers and shows "Free" prices. Upgrade and purchase clicks spend coins and report
 * results through two subjects exposed on Init.
 */
using System;
using Code.Blocks;
using Code.Blocks.MinecraftUpgradables;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Data.typeclasses;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Components.ui;
using com.beltelor.TLPLib.Components.sorting_layer;
using com.beltelor.TLPLib.Concurrent;
using UnityEngine;
using UnityEngine.UI;
using Assets.modules.module_sounds;
using Assets.Code.Models;

namespace Assets.Code.Blocks {
  public class MinecraftUpgradesAndConsumablesBinding : MonoBehaviour {
    [NotNull] [SerializeField] MinecraftUpgradeBinding upgradeBindingPrefab;
    [NotNull] [SerializeField] Transform toolsGridLayout;
    [NotNull] [SerializeField] Transform purchasablesGridLayout;
    [NotNull] [SerializeField] Text upgradePrice;
    [NotNull] [SerializeField] Text purchasePrice;
    [NotNull] [SerializeField] UIClickForwarder upgradeClickForwarder;
    [NotNull] [SerializeField] UIClickForwarder purchaseClickForwarder;
    [NotNull] [SerializeField] UIDownScale upgradeDownScale;
    [NotNull] [SerializeField] SelectedUpgradableBinding selectedUpgradableBinding;
    [NotNull] [SerializeField] SoundInfo toolOrPurchasableSelectedSound;
    [NotNull] [SerializeField] SoundInfo upgradeClickedSound;
    [NotNull] [SerializeField] SoundInfo purchaseClickedSound;
    [NotNull] [SerializeField] SortingLayerReference defaultSorting;
    [NotNull] [SerializeField] SortingLayerReference selectedSorting;
    [NotNull] [SerializeField] SortingLayerReference tutorialHighlightSorting;
    [NotNull] [SerializeField] CanvasSortingLayer purchaseButtonSortingLayer;
    [NotNull] [SerializeField] GameObject tutorialItemHand;
    [NotNull] [SerializeField] GameObject tutorialPurchaseHand;

    /// <summary>
    /// All wiring happens in the constructor; subscriptions are tied either to the backing
    /// GameObject's lifetime or to the tracker.
    /// </summary>
    public class Init {
      public readonly Option<ShopTutorialTrigger.Init> maybeShopTutorialInit;

      public Init(
        MinecraftUpgradesAndConsumablesBinding backing, 
        MinecraftUpgradeModels upgradeModels,
        GameCoinsModel gameCoins,
        MinecraftColorsSO minecraftColors, 
        IDisposableTracker tracker, 
        Option<ShopTutorialTrigger.ShopTutorialParams> maybeShopTutorial,
        BlockGridManager blockGridManager
      ) {
        // Starts on the first tool, so the panel opens with a tool already selected.
        var selectedToolOrConsumable =
          RxRef.a(new ToolOrConsumable(upgradeModels.tools.head()));

        // Only the tutorial's select stage writes this; while it holds a consumable, that
        // consumable's entry draws on the tutorial highlight sorting layer.
        var upgradableHighlighted = 
          RxRef.a(Option<Consumable>.None);
        
        // Instantiate Tools
        foreach (var tool in upgradeModels.tools.a) {
          var toolOrConsumable = new ToolOrConsumable(tool);
          ui_for(toolOrConsumable, backing.toolsGridLayout).onClick
            .subscribe(backing.gameObject, _ => {
              // Sound plays only on an actual change; clicking the already selected entry
              // reassigns it silently.
              if (selectedToolOrConsumable.value != toolOrConsumable) {
                backing.toolOrPurchasableSelectedSound.play();
              }

              selectedToolOrConsumable.value = toolOrConsumable;
            });
        }

        // Instantiate Purchasables
        var purchasableBindings =
          upgradeModels.consumables.map(consumable => {
            var toolOrConsumable = new ToolOrConsumable(consumable);
            var init = ui_for(toolOrConsumable, backing.purchasablesGridLayout);
            init.onClick.subscribe(backing.gameObject, _ => {
              if (selectedToolOrConsumable.value != toolOrConsumable) {
                backing.toolOrPurchasableSelectedSound.play();
              }

              selectedToolOrConsumable.value = toolOrConsumable;
            });
            
            return init;
          });
        
        // Local function shared by both grids; it is called above its declaration, which C# allows
        // for local functions.
        MinecraftUpgradeBinding.Init ui_for(
          ToolOrConsumable toolOrConsumable, Transform parent
        ) {
          var selectedRx =
            selectedToolOrConsumable.map(a => a == toolOrConsumable);
          // Priority is highlight, then selected, then default: a highlighted consumable that is
          // also selected still uses tutorial highlight sorting. Tools sit on the left side of the
          // either, so they are never highlighted.
          var sortingLayerRx =
            upgradableHighlighted.map(opt => opt.fold(false,
                consumable => 
                  toolOrConsumable.either.rightValueOut(out var a) 
                  && consumable == a)
              )
              .zip(selectedRx, (highlighted, selected) =>
                highlighted ? backing.tutorialHighlightSorting :
                  selected ? backing.selectedSorting :
                    backing.defaultSorting
              );
          
          // The boolean tells the entry whether its initial level is a purchasable one.
          return new MinecraftUpgradeBinding.Init(
            Instantiate(backing.upgradeBindingPrefab, parent),
            toolOrConsumable.upgradeModel.currentLevel,
            toolOrConsumable.upgradeModel.upgradable.initialValue
              .asPurchasable.isSome,
            selectedRx,
            minecraftColors,
            toolOrConsumable.upgradeModel.upgradable,
            tracker,
            sortingLayerRx
          );
        }

        // Clicks are kept only while the selection is a consumable; with a tool selected the
        // rightValue is empty and the click is dropped.
        var clickedConsumable =
          backing.purchaseClickForwarder.onClick
            .collect(_ => selectedToolOrConsumable.value.either.rightValue);

        maybeShopTutorialInit = 
          maybeShopTutorial.map(tutorialParams => {
            var itemType = tutorialParams.backing.itemToIntroduce;

            var consumableBinding = purchasableBindings[itemType];
            var consumable = upgradeModels.consumables[itemType];
              
            var init = new ShopTutorialTrigger.Init(
              tutorialParams, blockGridManager, consumableBinding, 
              consumable, clickedConsumable);
            // Tracked so the tutorial is disposed together with the other subscriptions.
            tracker.track(init);

            // worldPositionStays false keeps the hand's local offset, so it sits on the tutorial
            // item's entry.
            backing.tutorialItemHand.transform.SetParent(consumableBinding.transform, worldPositionStays: false);

            // PurchaseStage raises the purchase button and shows the purchase hand; SelectStage
            // highlights the item and shows the item hand; other states fall back to default
            // sorting with both hands hidden.
            init.state.subscribe(backing.gameObject, _state => {
                backing.purchaseButtonSortingLayer.setSortingLayerOverride(
                  _state == ShopTutorialTrigger.Init.State.PurchaseStage
                    ? backing.tutorialHighlightSorting
                    : backing.defaultSorting);

                if (_state == ShopTutorialTrigger.Init.State.SelectStage)
                  upgradableHighlighted.value = consumable.some();
                
                backing.tutorialItemHand.SetActive(
                  _state == ShopTutorialTrigger.Init.State.SelectStage
                );
                backing.tutorialPurchaseHand.SetActive(
                  _state == ShopTutorialTrigger.Init.State.PurchaseStage
                );
              }
            );
            return init;
          });
        
        // Bind stuff
        new SelectedUpgradableBinding.Init(
          backing.selectedUpgradableBinding,
          selectedToolOrConsumable.map(_ => _.upgradeModel), minecraftColors, tracker
        ).forSideEffects();

        // flatMap follows the newly selected item's level stream, so level changes of the current
        // item also toggle the button.
        var upgradeModelRx =
          selectedToolOrConsumable.flatMap(toolOrConsumable =>
            toolOrConsumable.upgradeModel.currentLevel);
        // The purchase button appears only when the selected item's current level carries
        // purchasable data.
        upgradeModelRx.subscribe(backing.gameObject, level =>
          backing.purchaseClickForwarder.gameObject.SetActive(
            level.data.asPurchasable.isSome));

        // Don't update upgrade label to max level if upgradable
        // is a purchasable consumable that hasn't been purchased
        // and should be seen as "locked".
        var upgradeCurrentMaxLevel =
          selectedToolOrConsumable.flatMap(toolOrConsumable => {
            // Items without a mining tool count as unlocked; others are unlocked once
            // MiningTools.set contains their tool, updating as the set changes.
            var isUnlockedRx = toolOrConsumable.upgradeModel.upgradable
              .miningTool.fold(
                () => RxVal.cached(true), 
                (miningTool) => MiningTools.set
                  .map(_ => _.Contains(miningTool))
            );
            
            return isUnlockedRx.zip(toolOrConsumable.upgradeModel.currentLevel,
              F.t);
          });
        upgradeCurrentMaxLevel.subscribe(tracker, tpl => {
          var (isUnlocked, level) = tpl;
          // The press-scale effect runs only when a next level exists and the item is unlocked.
          backing.upgradeDownScale.enabled = level.nextLevelPrice.isSome & isUnlocked;
          // Unlocked with a next price shows that price; unlocked without one shows "Max Level";
          // locked shows "Locked" centered.
          backing.upgradePrice.text = (isUnlocked ? level.nextLevelPrice.fold("Max Level", _ => _.s()) : "Locked"); 
          backing.upgradePrice.alignment = isUnlocked ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter; 
        });

        // Gives a stream of the optional tutorial state, which reads as empty when there is no
        // tutorial.
        var tutorialStateRx =
          maybeShopTutorialInit.map(_ => _.state).extract();

        var currentUpgradable =
          upgradeCurrentMaxLevel.map(_ => _._2);
            
        currentUpgradable
          .zip(tutorialStateRx, F.t)
          .subscribe(tracker, tpl => {
            var (upgradeModel, maybeState) = tpl;
            // Non-purchasable levels leave the purchase label untouched.
            upgradeModel.data.asPurchasable.forSideEffects(purchasable =>
              {
                // Show free text if needed 
                backing.purchasePrice.text = 
                  (maybeState.exists(ShopTutorialTrigger.Init.State.PurchaseStage) ||
                   maybeState.exists(ShopTutorialTrigger.Init.State.SelectStage))
                    ? "<size=50>Free</size>"
                    : purchasable.purchasePrice.s();
              }
            );
          });

        // False until the tutorial's gotFreeConsumable yields, then true; without a tutorial it is
        // empty, which the purchase handler treats as a paid purchase.
        var maybeFreePurchasableRx =
          maybeShopTutorialInit.map(_ =>
            _.gotFreeConsumable.toRxVal(false, _2 => true)
          ).extract();

        // The selection is read at click time. Locked items ignore the click, and at max level
        // there is no price, so nothing happens, not even the sound.
        backing.upgradeClickForwarder.onClick.subscribe(tracker, _ => {
          var upgradeModel = selectedToolOrConsumable.value.upgradeModel;
          if (upgradeModel.upgradable.isUnlocked()) {
            upgradeModel.currentLevel.value.nextLevelPrice.forSideEffects(nextLevelPrice => {
              backing.upgradeClickedSound.play();

              // Example: with 100 coins and a price of 40, coins drop to 60 and the item upgrades;
              // with a price of 150 only the not-enough-money event fires.
              if (gameCoins.coins >= nextLevelPrice) {
                gameCoins.coins -= nextLevelPrice;
                upgradeModel.upgrade();
              } else {
                _notEnoughMoneyForPurchasing.push(F.unit);
              }
            });
          }
        });

        clickedConsumable
          .zip(maybeFreePurchasableRx, F.t)
          .subscribe(tracker, tpl => {
            Consumable consumable;
            Option<bool> maybeFree;
            (consumable, maybeFree) = tpl;

            // Read without a check because the purchase button is only visible while the selected
            // level is purchasable.
            var purchasable = consumable.upgradeModel.currentLevel.value.data.purchasable;

            backing.purchaseClickedSound.play();

            // If we are getting the purchasable for free
            // From the item introduction tutorial stage,
            // Purchase for free
            if (maybeFree.getOrElse(false)) {
              // The free path pushes the purchase without touching coins.
              _purchasedConsumable.push(consumable);
            } else if (gameCoins.coins >= purchasable.purchasePrice) {
              // Example: 30 coins and a price of 25 leave 5 coins and push the consumable; a price
              // of 35 fires not-enough-money instead.
              gameCoins.coins -= purchasable.purchasePrice;
              _purchasedConsumable.push(consumable);
            } else {
              _notEnoughMoneyForPurchasing.push(F.unit);
            }
          }
        );
      }

      /// <summary>
      /// Pushed by both click handlers; outside code subscribes through the read-only observable
      /// below.
      /// </summary>
      readonly Subject<Unit> _notEnoughMoneyForPurchasing = new Subject<Unit>();
      public com.beltelor.TLPLib.Reactive.IObservable<Unit> notEnoughMoneyForPurchasing => 
        _notEnoughMoneyForPurchasing;
      
      /// <summary>
      /// Fires once per successful purchase, free or paid, with the bought consumable.
      /// </summary>
      readonly Subject<Consumable> _purchasedConsumable = new Subject<Consumable>();
      public com.beltelor.TLPLib.Reactive.IObservable<Consumable> purchasedConsumable =>
        _purchasedConsumable;
    }
  }
}
