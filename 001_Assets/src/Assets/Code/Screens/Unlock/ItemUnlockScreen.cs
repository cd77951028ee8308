using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using Assets.Code.Screens.enums;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  /// <summary>
  /// A screen that sells one item (a world, no ads) and also offers the whole game: the item's button, the whole
  /// game's button with its price, and the "no ads" mentions, hidden once ads are off.
  /// </summary>
  public abstract class ItemUnlockScreen : ScreenBehaviour {
    [SerializeField, NotNull] UIClickForwarder _buyOneItem;
    [SerializeField, NotNull] Text _itemPrice;
    [SerializeField, NotNull] UIClickForwarder _buyAllContent;
    [SerializeField, NotNull] Text _allContentPrice;
    [SerializeField, NotNull] GameObject[] _noAdsMentions = new GameObject[0];

    public abstract class Init : DefaultScreen, GameUsableScreen, IHasBuyWholeGameButton {
      readonly ItemUnlockScreen backing;

      protected Init(ItemUnlockScreen backing, ScreensEnum screenType) : base(screenType) {
        this.backing = backing;
        backing._itemPrice.text = "";
        backing._allContentPrice.text = "";
      }

      public override GameObject gameObject => backing.gameObject;
      public UIClickForwarder buyOneItem => backing._buyOneItem;
      public UIClickForwarder buyAllContent => backing._buyAllContent;

      public bool buyAllContentActive {
        get => buyAllContent.gameObject.activeSelf;
        set => buyAllContent.gameObject.SetActive(value);
      }

      public bool buyAllContentHasPrice { get; private set; }

      /// <summary>Shows the store's price of the item, once the store tells it.</summary>
      public void setItemPrice(IAPState state) =>
        state.storePrice.onComplete(price => backing._itemPrice.text = price.displayPrice);

      /// <summary>Shows the store's price of the whole game, once the store tells it.</summary>
      public void setAllContentPrice(IAPState state) =>
        state.storePrice.onComplete(price => {
          backing._allContentPrice.text = price.displayPrice;
          buyAllContentHasPrice = true;
        });

      /// <summary>Ads are off: the screen no longer says that buying removes them.</summary>
      public void disableNoAds() {
        foreach (var mention in backing._noAdsMentions) mention.SetActive(false);
      }

      public virtual void Dispose() { }
      public Option<IScreenWithCoinsView> asScreenWithCoinsView => F.none_;
    }
  }
}
