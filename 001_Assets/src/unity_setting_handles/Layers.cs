/*
 * Named handles for the project's physics layers, pairing each layer's name with its index so that
 * code can refer to layers without string literals.
 */
using com.beltelor.LORVARELGame.Data;

namespace unity_setting_handles {
  /// <summary>The project's physics layers (its tag and layer settings).</summary>
  public static class Layers {
    /// <summary>
    /// Each name and index must match the project's layer settings; indices 2 to 4, 6 and 7 have no
    /// handle here.
    /// </summary>
    public static readonly UnityLayer
      Default = new UnityLayer(nameof(Default), 0),
      TransparentFX = new UnityLayer(nameof(TransparentFX), 1),
      UI = new UnityLayer(nameof(UI), 5),
      Body = new UnityLayer(nameof(Body), 8),
      Wheel = new UnityLayer(nameof(Wheel), 9),
      Terrain = new UnityLayer(nameof(Terrain), 10),
      Biker_Cage = new UnityLayer(nameof(Biker_Cage), 11),
      Car = new UnityLayer(nameof(Car), 12),
      Enemy = new UnityLayer(nameof(Enemy), 13),
      Foreground = new UnityLayer(nameof(Foreground), 14),
      Menu = new UnityLayer(nameof(Menu), 15),
      No_Collisions = new UnityLayer(nameof(No_Collisions), 16);
  }
}
