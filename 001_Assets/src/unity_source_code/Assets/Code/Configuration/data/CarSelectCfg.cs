/*
 * Holds layout settings for a paged car-selection carousel: the items per page, two page spacings,
 * item scales for the selected page, its neighbours and all other pages, and whether scrolling
 * wraps past the ends. It also nests the car unlocking model, so both travel as one serializable
 * value. The struct only stores data and formats it for logs; it defines no equality members.
 */
#nullable enable
using System;
using Assets.Code.Configuration;
using com.beltelor.TLPLib.Configuration;


namespace Assets.Code.Configuration {
  [Serializable]
  public struct CarSelectCfg {
    public uint itemsPerPage;
    public int spaceBetweenSelectedAndAdjacentPages;
    public int spaceBetweenOtherPages;

    public float selectedPageItemsScale;
    public float adjacentToSelectedPageItemsScale;
    public float otherPagesItemsScale;

    public bool wrapCarouselAround;

    public NewCarUnlockingModelCfg newCarUnlockingModel;

    /// <summary>
    /// Parameter order differs from field order: wrapCarouselAround comes first and itemsPerPage
    /// seventh. Positional calls must follow this signature, not the field list. Swapping the two
    /// int spacings or the three float scales would still compile.
    /// </summary>
    public CarSelectCfg(
      bool wrapCarouselAround, float selectedPageItemsScale, float adjacentToSelectedPageItemsScale, float otherPagesItemsScale, int spaceBetweenSelectedAndAdjacentPages,
      int spaceBetweenOtherPages, uint itemsPerPage, NewCarUnlockingModelCfg newCarUnlockingModel
    ) {
      this.wrapCarouselAround = wrapCarouselAround;
      this.adjacentToSelectedPageItemsScale = adjacentToSelectedPageItemsScale;
      this.selectedPageItemsScale = selectedPageItemsScale;
      this.spaceBetweenSelectedAndAdjacentPages = spaceBetweenSelectedAndAdjacentPages;
      this.itemsPerPage = itemsPerPage;
      this.spaceBetweenOtherPages = spaceBetweenOtherPages;
      this.otherPagesItemsScale = otherPagesItemsScale;
      this.newCarUnlockingModel = newCarUnlockingModel;
    }

    public override string ToString() =>
      $"{nameof(CarSelectCfg)}[{nameof(itemsPerPage)}: {itemsPerPage}, " +
      $"{nameof(spaceBetweenSelectedAndAdjacentPages)}: {spaceBetweenSelectedAndAdjacentPages}, " +
      $"{nameof(spaceBetweenOtherPages)}: {spaceBetweenOtherPages}, " + $"{nameof(selectedPageItemsScale)}: {selectedPageItemsScale}, " +
      $"{nameof(adjacentToSelectedPageItemsScale)}: {adjacentToSelectedPageItemsScale}, " +
      $"{nameof(otherPagesItemsScale)}: {otherPagesItemsScale}, " + $"{nameof(wrapCarouselAround)}: {wrapCarouselAround}, " +
      $"{nameof(newCarUnlockingModel)}: {newCarUnlockingModel}, " +
      "]";
  }
}
