namespace Assets.Code.Cars.Customizable {
  /// <summary>
  /// The tab of the car customization screen a part type is listed in.
  /// </summary>
  public enum CarPartSelectionTab {
    Accessories,
    Wheels,
    Body,
    Character,
    VisualEffects
  }
}
