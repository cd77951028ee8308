namespace Assets.Code {
  /// <summary>The build's scripting define symbols, as constants the code can branch on.</summary>
  public static class Defines {
    /// <summary>Everything unlocked, as if the full game were bought (test and promo builds).</summary>
    public const bool ALL_CONTENT_UNLOCKED =
#if ALL_CONTENT_UNLOCKED
      true;
#else
      false;
#endif

    /// <summary>Every world unlocked from the start.</summary>
    public const bool ALL_WORLDS_UNLOCKED =
#if ALL_WORLDS_UNLOCKED
      true;
#else
      false;
#endif

    /// <summary>The paid "pro" build.</summary>
    public const bool PRO =
#if PRO
      true;
#else
      false;
#endif
  }
}
