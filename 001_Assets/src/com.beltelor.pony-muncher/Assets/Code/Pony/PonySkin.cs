using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Screens;
using com.beltelor.TLPLib.Data;
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Pony {
  /// <summary>
  /// What the pony wears: items by their skeleton slot names, each in a colour of the dress-up screen's colour tabs.
  /// Kept in the player's prefs and shown on a pony's skeleton: a worn item's slot shows its attachment in its colour,
  /// the other slots of its category are hidden, and slots of categories with no worn item keep the setup pose.
  /// </summary>
  public class PonySkin {
    /// <summary>A worn item: its slot name and the index of its colour tab.</summary>
    public struct Item {
      public readonly string name;
      public readonly int colorId;

      public Item(string name, int colorId) {
        this.name = name;
        this.colorId = colorId;
      }

      public override string ToString() => $"Item(name: {name}, colorId: {colorId})";
    }

    /// <summary>Categories the pony always wears one of (the body).</summary>
    public static readonly ImmutableHashSet<string> mustContainExactlyOne = ImmutableHashSet.Create("kunas");
    /// <summary>Categories the pony wears one of or none (a head costume).</summary>
    public static readonly ImmutableHashSet<string> canContainOneOrZero = ImmutableHashSet.Create("galva");

    /// <summary>An item's category: its name without the variant number at its end ("kunas2" is a "kunas").</summary>
    public static string getItemCategory(string itemName) => itemName.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '_');

    readonly List<PonyCustomizeScreen.ColorTabData> colorTabData;
    readonly PrefVal<string> pref = PrefVal.player.str("pony-skin");
    public readonly Dictionary<string, Item> activeItems = new Dictionary<string, Item>();

    public PonySkin(List<PonyCustomizeScreen.ColorTabData> colorTabData) {
      this.colorTabData = colorTabData;
    }

    public bool containsItem(string name, int colorId) =>
      activeItems.TryGetValue(name, out var item) && item.colorId == colorId;

    public void setItem(string name, int colorId) => activeItems[name] = new Item(name, colorId);
    public void removeItem(string name) => activeItems.Remove(name);

    public void removeWithPrefix(string prefix) {
      foreach (var name in activeItems.Keys.Where(n => n.StartsWith(prefix)).ToArray()) activeItems.Remove(name);
    }

    /// <summary>Wears nothing chosen: the pony looks as its skeleton's setup pose.</summary>
    public void resetToDefault() => activeItems.Clear();

    public void readPrefs() {
      activeItems.Clear();
      foreach (var entry in pref.value.Split(';')) {
        var parts = entry.Split(':');
        if (parts.Length == 2 && int.TryParse(parts[1], out var colorId)) setItem(parts[0], colorId);
      }
    }

    public void savePrefs() {
      pref.value = string.Join(";", activeItems.Values.Select(item => $"{item.name}:{item.colorId}"));
      pref.save();
    }

    public void apply(SkeletonAnimation pony) {
      var skeleton = pony.Skeleton;
      if (skeleton == null) return;
      skeleton.SetSlotsToSetupPose();
      var wornCategories = activeItems.Keys.Select(getItemCategory).ToImmutableHashSet();
      foreach (var slot in skeleton.slots) {
        var name = slot.data.name;
        if (activeItems.TryGetValue(name, out var item)) {
          slot.Attachment =
            skeleton.GetAttachment(slot.data.index, name) ?? skeleton.GetAttachment(slot.data.index, slot.data.attachmentName);
          if (item.colorId >= 0 && item.colorId < colorTabData.Count) {
            var color = colorTabData[item.colorId];
            slot.SetColor(color.colorLight);
            slot.normal = new Vector3(color.colorDark.r, color.colorDark.g, color.colorDark.b);
          }
        }
        else if (wornCategories.Contains(getItemCategory(name))) slot.Attachment = null;
      }
    }
  }
}
