namespace unity_setting_handles {
  /// <summary>The project's sorting layers by their ids (its tag and layer settings).</summary>
  public enum SortingLayers {
    Default = 0,
    Car = 1,
    Foreground = 2
  }
}
