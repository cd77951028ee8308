namespace Assets.Code.Screens.enums {
  /// <summary>Triggers of the rate-us mascot's animator that are set by name (RateUs blinks its eyes with one).</summary>
  public enum MascotTriggers : byte {
    eyes
  }
}
