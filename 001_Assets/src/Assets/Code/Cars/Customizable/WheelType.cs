namespace Assets.Code.Cars.Customizable {
/// <summary>
/// A wheel customizable part type.
/// </summary>
public sealed class WheelType : CarPartType {
  public override bool removable => false;
}
}
