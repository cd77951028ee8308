// Replacement of the library's Url: a web address; a path appended with + gives the longer address.
namespace com.beltelor.TLPLib.Data {
  public struct Url {
    public readonly string url;

    public Url(string url) { this.url = url; }

    public static Url operator +(Url url, string path) => new Url(url.url + path);

    public static explicit operator string(Url url) => url.url;

    public override string ToString() => url;
  }
}
