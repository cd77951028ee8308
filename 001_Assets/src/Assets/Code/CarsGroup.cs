using Assets.Code.Cars;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  /// <summary>The cars of a world, kept as a resource that the world loads by its name.</summary>
  public class CarsGroup : ScriptableObject {
    [SerializeField, NotNull] CarBinding[] _cars = new CarBinding[0];

    public CarBinding[] cars => _cars;
  }
}
