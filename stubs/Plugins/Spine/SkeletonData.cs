// Stand-in for the Spine runtime's skeleton data: named slots, skins and animations. There is no file loader:
// the data is built in code (slots with their setup attachment names, skins mapping slot and name to an
// attachment, animations with their durations).
namespace Spine {
  public class SkeletonData {
    public readonly ExposedList<SlotData> slots = new ExposedList<SlotData>();
    /// <summary>Every skin, the default skin first (index 0), as the editor exports them.</summary>
    public readonly ExposedList<Skin> skins = new ExposedList<Skin>();
    public Skin defaultSkin;
    public readonly ExposedList<Animation> animations = new ExposedList<Animation>();

    public Skin FindSkin(string skinName) {
      foreach (var skin in skins) if (skin.name == skinName) return skin;
      return null;
    }

    public Animation FindAnimation(string animationName) {
      foreach (var animation in animations) if (animation.Name == animationName) return animation;
      return null;
    }
  }

  public class SlotData {
    public readonly int index;
    public readonly string name;
    /// <summary>The attachment the slot shows in the setup pose, looked up in the skin by this name.</summary>
    public string attachmentName;

    public SlotData(int index, string name, string attachmentName = null) {
      this.index = index;
      this.name = name;
      this.attachmentName = attachmentName;
    }
  }

  /// <summary>Attachments by slot and name.</summary>
  public class Skin {
    public readonly string name;
    readonly System.Collections.Generic.Dictionary<(int, string), Attachment> attachments =
      new System.Collections.Generic.Dictionary<(int, string), Attachment>();

    public Skin(string name) { this.name = name; }

    public void SetAttachment(int slotIndex, string name, Attachment attachment) => attachments[(slotIndex, name)] = attachment;

    public Attachment GetAttachment(int slotIndex, string name) =>
      attachments.TryGetValue((slotIndex, name), out var a) ? a : null;

  }

  /// <summary>An animation's name and length; the stand-in's animations carry no timelines.</summary>
  public class Animation {
    public string Name { get; }
    public float Duration { get; }

    public Animation(string name, float duration) {
      Name = name;
      Duration = duration;
    }
  }
}
