// Replacement of the parts of the framework a build includes, generated with the build information (global
// namespace): the framework's own ads (tlpgame_ads) and the Android billing library (openiab) are in; the Beltarix
// SDK, which replaces both where it is in, is not.
public static class Parts {
  public const bool tlpgame_ads = true;
  public const bool openiab = true;
  public const bool beltarix = false;
}
