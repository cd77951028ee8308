using Assets.modules.code_events.Events;

namespace Game.Tests {
  /// <summary>A code event that counts its calls.</summary>
  public class CountingEvent : CodeEvent {
    /// <summary>
    /// Public so tests can read it directly.
    /// </summary>
    public int calls;
    public override void onEvent() => calls++;
  }
}
