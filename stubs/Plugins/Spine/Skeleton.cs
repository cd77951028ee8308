// Stand-in for the Spine runtime's skeleton: an instance of skeleton data with its slots, the skin in use and
// colours. Setting a skin changes which attachments the slots show.
using System;

namespace Spine {
  public class Skeleton {
    public readonly SkeletonData data;
    public readonly ExposedList<Slot> slots = new ExposedList<Slot>();
    public float R = 1, G = 1, B = 1, A = 1;

    public Skeleton(SkeletonData data) {
      this.data = data ?? throw new ArgumentNullException(nameof(data));
      foreach (var slotData in data.slots) slots.Add(new Slot(slotData));
      SetSlotsToSetupPose();
    }

    public Skin Skin { get; private set; }

    public Slot FindSlot(string slotName) {
      foreach (var slot in slots) if (slot.data.name == slotName) return slot;
      return null;
    }

    public void SetSkin(string skinName) {
      var skin = data.FindSkin(skinName);
      if (skin == null) throw new ArgumentException("Skin not found: " + skinName, nameof(skinName));
      SetSkin(skin);
    }

    /// <summary>Each slot shows the new skin's attachment for its setup attachment name (else the default skin's).</summary>
    public void SetSkin(Skin newSkin) {
      Skin = newSkin;
      SetSlotsToSetupPose();
    }

    /// <summary>The named attachment of a slot in the current skin, else in the default skin.</summary>
    public Attachment GetAttachment(int slotIndex, string attachmentName) {
      if (attachmentName == null) return null;
      return Skin?.GetAttachment(slotIndex, attachmentName) ?? data.defaultSkin?.GetAttachment(slotIndex, attachmentName);
    }

    public void SetSlotsToSetupPose() {
      foreach (var slot in slots) slot.Attachment = GetAttachment(slot.data.index, slot.data.attachmentName);
    }
  }

  /// <summary>A slot of a skeleton: the attachment it shows and its colour (with a second colour kept in normal).</summary>
  public class Slot {
    public readonly SlotData data;
    public float R = 1, G = 1, B = 1, A = 1;
    /// <summary>The slot's second (multiply) colour for two-colour shaders, r, g, b in x, y, z.</summary>
    public UnityEngine.Vector3 normal;

    public Slot(SlotData data) { this.data = data; }

    public Attachment Attachment { get; set; }
  }
}
