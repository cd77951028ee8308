using Assets.Code.GameType;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// What the player may use without paying more: a purchase (full game, subscription, "purchased all") or the paid
  /// PRO build unlocks every world and car; the ALL_WORLDS_UNLOCKED build unlocks the worlds only.
  /// </summary>
  public class UnlockedFeatures {
    public readonly IRxVal<bool> unlockedAllWorldsAndCars, unlockedAllWorlds;
    /// <summary>Coin packs are sold (not in the paid PRO build).</summary>
    public readonly IRxVal<bool> canBuyCoins;
    /// <summary>Locked content asks for a rewarded video while nothing is unlocked by a purchase.</summary>
    public readonly IRxVal<bool> rewardedVideosEnabled;
    /// <summary>A locked world unlocks by itself each week (pointless when every world is unlocked anyway).</summary>
    public readonly bool weeklyWorldUnlock;
    /// <summary>Links leave the game at once; where false (iOS) they go through the parental gate first.</summary>
    public readonly bool showExternalLinks;
    public readonly bool unlockNextWorldAfterCompletingAllLevels;

    public UnlockedFeatures(
      IRxVal<bool> anyPurchase, bool pro, bool allWorldsUnlocked, bool weeklyWorldUnlockEnabled,
      RuntimePlatform platform, UnlockNextWorldUponFinishingLastLevelOfCurrentWorld unlockNextWorld
    ) {
      unlockedAllWorldsAndCars = pro ? RxVal.cached(true) : anyPurchase;
      unlockedAllWorlds = allWorldsUnlocked ? RxVal.cached(true) : unlockedAllWorldsAndCars;
      canBuyCoins = RxVal.cached(!pro);
      rewardedVideosEnabled = unlockedAllWorldsAndCars.map(unlocked => !unlocked);
      weeklyWorldUnlock = weeklyWorldUnlockEnabled && !pro && !allWorldsUnlocked;
      showExternalLinks = platform != RuntimePlatform.IPhonePlayer;
      unlockNextWorldAfterCompletingAllLevels = unlockNextWorld.value;
    }

    public override string ToString() =>
      $"{nameof(UnlockedFeatures)}(worlds and cars: {unlockedAllWorldsAndCars.value}, worlds: {unlockedAllWorlds.value}, " +
      $"weekly world unlock: {weeklyWorldUnlock}, external links: {showExternalLinks}, " +
      $"next world after all levels: {unlockNextWorldAfterCompletingAllLevels})";
  }
}
