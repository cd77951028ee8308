// Replacement of the library's BuildPaths: where the editor writes generated assets. The folder is a Resources
// folder, so an asset written to a directory in it is loaded at runtime by that directory's name.
using com.beltelor.TLPLib.Filesystem;

namespace com.beltelor.TLPLib.ResourceReference {
  public static class BuildPaths {
    public static readonly PathStr GENERATED_RESOURCES_DIR = new PathStr("Assets/Generated/Resources");
  }
}
