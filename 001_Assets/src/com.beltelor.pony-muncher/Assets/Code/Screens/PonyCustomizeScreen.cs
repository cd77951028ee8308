/*
 * Builds a paged pony item picker. Init connects the scene objects held by PonyCustomizeScreen to
 * reactive values and pairs each tab item with every color of the same category. A shared
 * refreshSelection closure reads the active tab and selectedIndex and repaints six reusable
 * buttons with their equipped and lock states. It runs again on tab switches, paging, unlock-all
 * changes, ad availability changes and item clicks. Clicking an unlocked item toggles it on the
 * static ponySkin, which is then saved and applied to the Spine animation. A locked item instead
 * offers a rewarded video that unlocks it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Pony;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using Assets.modules.screen_controller;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Screens {
  public class PonyCustomizeScreen : ScreenBehaviour {
    /// <summary>
    /// Does all wiring in its constructor. onEnter and disable bracket the ad-availability
    /// subscription that sets the lock icon style.
    /// </summary>
    public class Init : DefaultScreen, GameUsableScreen {
      private readonly PonyCustomizeScreen backing;
      private readonly LORVARELAnalytics analytics;
      private readonly RewardedAds ads;

      private readonly System.Action refreshSelection;

      /// <summary>
      /// Used both as the number of item buttons created and as the paging step for prev and next.
      /// </summary>
      private const int ITEMS_PER_PANEL = 6;
      /// <summary>
      /// Set from ad availability in onEnter. It chooses the WATERMELON lock icon over the plain
      /// LOCK icon for locked items.
      /// </summary>
      private bool hasIncentivized;
      /// <summary>
      /// Holds one list per tab, in tabsData order, so the random button can reach items of every
      /// tab.
      /// </summary>
      private readonly List<List<ItemWithColor>> allTabItems = new List<List<ItemWithColor>>();
      /// <summary>
      /// Starts as Subscription.empty so disable always has a value to unsubscribe, even before
      /// onEnter.
      /// </summary>
      private ISubscription incentivizedAdSubscription = Subscription.empty;
      
      public Init(
        PonyCustomizeScreen backing, IRxVal<bool> unlockedAll, 
        RewardedAds ads, Option<ITLPIAB> iabOpt, 
        LORVARELAnalytics analytics, LazyVal<DialogFactory> dialogFactory
      ) : base(ScreensEnum.PonyCustomize, null) 
      {
        this.backing = backing;
        this.analytics = analytics;
        this.ads = ads;

        // god fucking damn that unity UI system; why can't the root be hidden?
        backing.buyAll.gameObject.SetActive(false);
        
        // init tlpiab
        foreach (var _supported in iabOpt.map(a => a.billingSupported))
          _supported.onComplete(supported => {
            // An empty result means billing is unsupported, so buyAll stays hidden.
            if (supported.isNone) return;
            unlockedAll.subscribe(
              backing.gameObject,
              unlocked => backing.buyAll.gameObject.SetActive(!unlocked)
            );
          });

        // index is NonSerialized, so it is assigned here. It is the colorId stored in the skin and
        // compared when computing the equipped state.
        for (var i = 0; i < backing.colorTabData.Count; i++) {
          backing.colorTabData[i].index = i;
        }
        var unlockables = new PonyUnlockables("pony-unlockables");
            
        // ponySkin is static. Prefs are read and applied before any button is built, so the
        // equipped states reflect the saved skin.
        ponySkin = new PonySkin(this.backing.colorTabData);
        ponySkin.readPrefs();
        ponySkin.apply(this.backing.ponyAnimation);

        var itemClick = new Subject<PonyItemButton>();
        var buttons = new List<PonyItemButton>();
        for (var i = 0; i < ITEMS_PER_PANEL; i++) {
          // These six buttons are reused for every page and tab. refreshSelection only swaps their
          // item.
          var button = UnityEngine.Object.Instantiate(backing.itemButtonPrefab);
          button.transform.SetParent(backing.itemsPanel, false);
          button.gameObject.uiClick().subscribe(backing.gameObject, _ => {
            // Checking only for item != null due to very weird Unity behaviour
            // in cases when you spam-click lots of random buttons quickly.
            if (button.item != null) {
              itemClick.push(button);
            }
          });
          buttons.Add(button);
        }

        // Assigned by the first tab in the loop below and then replaced on each tab click.
        var activeTab = null as IRxRef<Tpl<PonyTabButton, TabData, List<ItemWithColor>>>;

        // Tab panel buttons
        foreach (var tabData in backing.tabsData) {
          // We want to be able to access all items from every tab context so
          // that we can enumerate them on "random" button click.
          var items = new List<ItemWithColor>();

          // set initial unlocked items
          var page = 1;
          // Counts item-color pairs, not items. With six per panel, pairs 1–6 fall on page 1 and
          // pairs 7–12 on page 2. Pairs 1–3 and 7–9 get unlocked, so each color variant uses a
          // slot.
          var itemIdxOnPage = 0;
          foreach (var item in tabData.items) {
            foreach (var colorData in backing.colorTabData) {
              // An item is listed once per color of its category. An item whose category matches
              // no color is never listed.
              if (item.category != colorData.category) continue;
              
              // first 3 items of the first 2 pages are unlocked
              itemIdxOnPage++;
              if (itemIdxOnPage > ITEMS_PER_PANEL) {
                itemIdxOnPage = 1;
                page++;
              }
              var itemWithColor = new ItemWithColor(item, colorData);
              items.Add(itemWithColor);
              if (page <= 2 && itemIdxOnPage <= 3) {
                unlockables.unlock(new PonyItemData(itemWithColor));
              }
            }
          }

          var button = UnityEngine.Object.Instantiate(backing.tabButtonPrefab);
          button.transform.SetParent(backing.tabBar, false);
          button.setIcon(tabData.tabIcon);
          // The first tab in tabsData starts active.
          if (activeTab == null)
            activeTab = RxRef.a(F.t(button, tabData, items)); // first one is an active one
          button.gameObject.uiClick().subscribe(backing.gameObject, _ => {
            activeTab.value = F.t(button, tabData, items);
          });

          allTabItems.Add(items);
        }

        // deactivate tab button when new active
        activeTab.changes().subscribe(backing.gameObject,
          t => t.ua((prev, next) => prev._1.setActive(false))
        );

        // activate tab button
        activeTab.subscribe(backing.gameObject, next => next._1.setActive(true));
        
        // Index of the first item shown on the current page. It is shared by refreshSelection and
        // the tab, prev and next handlers.
        var selectedIndex = 0;
        refreshSelection = () => {
          var items = activeTab.value._3;
          
          // no items: skip
          if (items.Count == 0) return;

          // clamp selected 
          if (selectedIndex < 0) selectedIndex = 0;
          // Pressing prev from 0 gives -6, which is clamped back to 0.
          if (selectedIndex >= items.Count) selectedIndex = items.Count - 1;
          
          for (var i = 0; i < ITEMS_PER_PANEL; i++) {
            var n = selectedIndex + i;
            var button = buttons[i];
            // Blank buttons get a null item, which the click filter at the button subscription
            // ignores.
            if (n >= items.Count) {
              // do not have enough items to fit into this page;
              button.item = null;
              button.setEquipped(false);
            }
            else {
              var item = items[n];
              button.item = item;
              
              // set equipped state
              var equipped =
                ponySkin.activeItems.Values.Any(pid =>
                  pid.name == item.item.name && pid.colorId == item.colorData.index
                );
              button.setEquipped(equipped);

              // set locked state
              var lockType = PonyItemButton.LockType.UNLOCKED;
              // If we are not equipped, show locks when necessary
              if (!unlockedAll.value && !equipped && !unlockables.isUnlocked(new PonyItemData(item)))
                lockType = hasIncentivized ? PonyItemButton.LockType.WATERMELON : PonyItemButton.LockType.LOCK;

              button.setLockType(lockType);
            }
          }
          
          // With 8 items, index 0 shows prev hidden and next visible (0 < 2). After next, index 6
          // shows items 6 and 7 plus four blank buttons, with prev visible and next hidden (6 < 2
          // is false).
          backing.prevButton.gameObject.SetActive(selectedIndex > 0);
          backing.nextButton.gameObject.SetActive(selectedIndex < items.Count - ITEMS_PER_PANEL);
        };
        
        // refresh selection when tab change
        activeTab.subscribe(backing.gameObject, t => {
          // Every tab switch returns to the first page.
          selectedIndex = 0;
          refreshSelection();
        });

        backing.prevButton.onClick.subscribe(backing.gameObject, _ => {
          selectedIndex -= ITEMS_PER_PANEL;
          refreshSelection();
        });

        backing.nextButton.onClick.subscribe(backing.gameObject, _ => {
          selectedIndex += ITEMS_PER_PANEL;
          refreshSelection();
        });
        
        // Lock icons depend on unlockedAll, so the page is repainted when it changes.
        unlockedAll.subscribe(backing.gameObject, _ => refreshSelection());
        refreshSelection();

        // Click handlers
        itemClick.subscribe(backing.gameObject, (PonyItemButton button) => {
          var item = button.item;
          // unlockedAll bypasses per-item unlocks entirely.
          if (unlockables.isUnlocked(new PonyItemData(item)) || unlockedAll.value) {
            addOrRemoveItem(item);
            refreshSelection();
            button.sparkle();
          }
          else {
            var watchButton = new ModalDialog.ButtonData(
              new ModalDialog.ButtonCommonData("Watch", ModalDialog.ButtonType.POSITIVE),
              new ModalDialog.BA_Code(() => {
                RewardedAdResult ad;
                // valueOut is false when no ad could be shown, and then nothing further happens.
                // After a video the page is repainted whether or not it was completed.
                if (ads.showRewarded(this.analyticsScreenName()).valueOut(out ad))
                  ad.videoWatched.onComplete(complete => {
                    if (complete) 
                      unlockables.unlock(new PonyItemData(item));
                    
                    refreshSelection();
                  });
              })
            );
            var noButton = new ModalDialog.ButtonData(
              new ModalDialog.ButtonCommonData("No, thanks", ModalDialog.ButtonType.NEGATIVE),
              ModalDialog.BA_NoOp.instance
            );
            // strict forces the lazy dialog factory to be created on first use.
            dialogFactory.strict.createQuestion(
              "Watch a video and get this item for free?", watchButton, noButton
            );
          }
        });
        
        backing.random.onClick.subscribe(backing.gameObject, _ => {
          // Starts from the default skin, then applies one random unlocked pair per tab. random()
          // yields an option, so a tab with nothing unlocked is skipped.
          ponySkin.resetToDefault();
          foreach (var items in allTabItems) {
            // we want to pick a random item in every circle
            foreach (var item in items.Where(item => unlockables.isUnlocked(new PonyItemData(item))).ToArray().random()) 
              addOrRemoveItem(item);
          }
          refreshSelection();
        });
      }

      public override GameObject gameObject => backing.gameObject;
      
      public UIClickForwarder play => backing.play;
      public override bool useBackground => false;
      public UIClickForwarder buyAll => backing.buyAll;

      public override void onEnter() {
        base.onEnter();

        // Uses a no-op tracker because the lifetime is handled by hand, through the unsubscribe in
        // disable.
        incentivizedAdSubscription = 
          ads.rewardedAdAvailable.subscribe(NoOpDisposableTracker.instance, hasInc => {
            analytics.report(
              new AE_LORVARELAds_IncentivizedButtonRender(hasInc, this.analyticsScreenName())
            );
            // hax
            hasIncentivized = hasInc || TestingShortcuts.enabled;
            refreshSelection();
          });
      }

      public override void disable() {
        base.disable();
        // Stops ad-availability updates while the screen is inactive. onEnter subscribes again.
        incentivizedAdSubscription.unsubscribe();
      }

      public void Dispose() {}
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;

      /// <summary>
      /// Toggles an item on the skin. If the category is in mustContainExactlyOne or
      /// canContainOneOrZero, every item with that category prefix is cleared first. A worn
      /// canContainOneOrZero item then stays removed. A worn mustContainExactlyOne item is set
      /// again, so it cannot be taken off. Any other worn item is removed, and an unworn one is
      /// set, along with its additionalNames.
      /// </summary>
      void addOrRemoveItem(ItemWithColor item) {
        var itemName = item.item.name;
        var itemColorId = item.colorData.index;
        var itemCategory = PonySkin.getItemCategory(itemName);
        var mustContainExactlyOne = PonySkin.mustContainExactlyOne.Contains(itemCategory);
        // some items (such as a galva) require a body
        var hasBody = mustContainExactlyOne || PonySkin.canContainOneOrZero.Contains(itemCategory);
        // Read before removeWithPrefix runs, so it reflects the state before the click.
        var containsItem = ponySkin.containsItem(itemName, itemColorId);
        
        if (hasBody)
          // bodies must remove any other bodies
          ponySkin.removeWithPrefix(itemCategory);
            
        if (containsItem && !mustContainExactlyOne) {
          // normal items can just be removed
          ponySkin.removeItem(itemName);
          foreach (var additionalName in item.item.additionalNames) 
            ponySkin.removeItem(additionalName);
        }
        else {
          // bodies can simply be overwritten
          // but first, set the galva's mane as well (hack hack hack!)
          ponySkin.setItem(itemName, itemColorId);
          foreach (var additionalName in item.item.additionalNames) 
            ponySkin.setItem(additionalName, itemColorId);
        }

        // when wearing glava button, also set kunas
        if (itemName.StartsWithFast("galva")) {
          ponySkin.setItem("kunas", itemColorId);
        }

        // Saved before applying, so the persisted skin matches what is shown.
        ponySkin.savePrefs();
        ponySkin.apply(backing.ponyAnimation);
      }
    }

    /// <summary>
    /// One selectable entry, combining an ItemData with one ColorTabData of the same category.
    /// </summary>
    public class ItemWithColor {
      public ItemData item;
      public ColorTabData colorData;

      public ItemWithColor(ItemData item, ColorTabData colorData) {
        this.item = item;
        this.colorData = colorData;
      }
    }

    #region InspectorFields

    public SkeletonAnimation ponyAnimation;

    public UIClickForwarder play;
    public UIClickForwarder random;

    [SerializeField] List<TabData> tabsData;
    public PonyTabButton tabButtonPrefab;
    public RectTransform tabBar;

    public UIClickForwarder prevButton;
    public UIClickForwarder nextButton;
    public PonyItemButton itemButtonPrefab;
    public RectTransform itemsPanel;

    public List<ColorTabData> colorTabData;

    public UIClickForwarder buyAll;

    [Serializable]
    public class ColorTabData {
      /// <summary>
      /// Not taken from the inspector. Init assigns each entry its list position.
      /// </summary>
      [NonSerialized] public int index = 0;
      public int category = 0;
      public Material material;
      public Color colorLight = Color.white;
      public Color colorDark = Color.white;
    }

    [Serializable]
    class TabData {
      public Sprite tabIcon;
      public List<ItemData> items;
    }

    [Serializable]
    public class ItemData {
      [SpineSlot]
      public string name;
      
      [SpineSlot]
      public string[] additionalNames;
      
      [SpineAtlasRegion]
      public string atlasRegion;
      
      public int category;
      
      public float iconScale = 1f;
    }

    #endregion


    /// <summary>
    /// Static, so every Init instance and any other code using PonyCustomizeScreen.ponySkin share
    /// one skin.
    /// </summary>
    [NonSerialized]
    public static PonySkin ponySkin;
  }
}
