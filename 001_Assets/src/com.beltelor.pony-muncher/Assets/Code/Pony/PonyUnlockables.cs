using com.beltelor.TLPLib.Data;

namespace Assets.Code.Pony {
  /// <summary>The pony items the player has unlocked, kept in the player's prefs under a key.</summary>
  public class PonyUnlockables {
    readonly PrefVal<System.Collections.Immutable.ImmutableHashSet<string>> unlocked;

    public PonyUnlockables(string prefKey) {
      unlocked = PrefVal.player.hashSet(prefKey, SerializedRW.str);
    }

    public bool isUnlocked(PonyItemData item) => unlocked.value.Contains(item.key);

    public void unlock(PonyItemData item) {
      if (isUnlocked(item)) return;
      unlocked.value = unlocked.value.Add(item.key);
      unlocked.save();
    }
  }
}
