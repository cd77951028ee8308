// Replacement of the build information the framework's build step generates into the project (global namespace):
// so far the empty scene that is loaded to unload the last loaded one.
public static class GeneratedBuildInfo {
  public const string emptyScene = "Empty";
}
