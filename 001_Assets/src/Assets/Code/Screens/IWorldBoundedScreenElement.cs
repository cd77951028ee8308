using Assets.Code.Models;

namespace Assets.Code.Screens {
  /// <summary>A part of a world's screen prefab that is set up for the world when the screen is made for it.</summary>
  public interface IWorldBoundedScreenElement {
    void init(WorldModel world);
  }
}
