/*
 * A sprite data type with nothing added to CarPartSpritesBase, kept as its own component type.
 */
namespace Assets.Code.Cars.Customizable {
public class CarPartSpritesUIOverride : CarPartSpritesBase {
}
}
