namespace unity_setting_handles {
  /// <summary>The project's tags (its tag and layer settings).</summary>
  public static class Tags {
    public const string
      Untagged = nameof(Untagged),
      Finish = nameof(Finish),
      Enemy = nameof(Enemy),
      coin = nameof(coin),
      fire = nameof(fire),
      mud = nameof(mud);
  }
}
