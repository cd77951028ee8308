// Stand-in for spine-unity's inspector attributes: they mark a string field as naming a part of a skeleton
// (dataField names the field holding that skeleton).
using UnityEngine;

namespace Spine.Unity {
  public abstract class SpineAttributeBase : PropertyAttribute {
    public readonly string dataField;
    protected SpineAttributeBase(string dataField) { this.dataField = dataField; }
  }

  public class SpineAnimation : SpineAttributeBase {
    public SpineAnimation(string dataField = "") : base(dataField) { }
  }

  public class SpineSkin : SpineAttributeBase {
    public SpineSkin(string dataField = "") : base(dataField) { }
  }

  public class SpineSlot : SpineAttributeBase {
    public SpineSlot(string dataField = "") : base(dataField) { }
  }

  public class SpineAtlasRegion : PropertyAttribute { }
}
