#pragma warning disable 67

namespace Assets.Code.Cars.Customizable {
  public sealed class BodyType : CarPartTypeWithOrder  {
    // All body parts have to be visible.
    public override bool removable => false;
  }
}
