// Replacement of the library's PathStr: a file system path, joined with '/'.
namespace com.beltelor.TLPLib.Filesystem {
  public readonly struct PathStr {
    public readonly string path;

    public PathStr(string path) { this.path = path; }
    public static PathStr a(string path) => new PathStr(path);
    /// <summary>The last part of the path: the file's name.</summary>
    public string basename => System.IO.Path.GetFileName(path);

    public static PathStr operator /(PathStr dir, string name) => new PathStr(System.IO.Path.Combine(dir.path, name));

    public override string ToString() => path;
  }
}
