// Stand-in for the Spine runtime's texture atlas: pages (each with its material) and named regions on them,
// built in code (there is no atlas file reader).
using System.Collections.Generic;

namespace Spine {
  public class Atlas {
    public readonly List<AtlasPage> pages;
    readonly List<AtlasRegion> regions;

    public Atlas(List<AtlasPage> pages, List<AtlasRegion> regions) {
      this.pages = pages;
      this.regions = regions;
    }

    public AtlasRegion FindRegion(string name) => regions.Find(r => r.name == name);
  }

  public class AtlasPage {
    public string name;
    /// <summary>The material the page is drawn with.</summary>
    public object rendererObject;
  }

  /// <summary>A rectangle of a page: u, u2 from left to right, v2 (bottom) to v (top) in texture coordinates.</summary>
  public class AtlasRegion {
    public AtlasPage page;
    public string name;
    public float u, v, u2, v2;
    public int width, height;
  }
}
