using System;

namespace Assets.Code.Cars {
  /// <summary>
  /// The stats an advanced-mode car binding carries (set in the editor; the scripts read none of them yet).
  /// </summary>
  [Serializable]
  public class CarAdvancedStats { }
}
