// Replacement of the library's PathStr: a file path, as its own type rather than a bare string.
namespace com.beltelor.TLPLib.Filesystem {
  public struct PathStr {
    public readonly string path;
    public PathStr(string path) { this.path = path; }
    public override string ToString() => path;
  }
}
