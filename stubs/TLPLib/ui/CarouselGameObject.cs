// Replacement of the library's CarouselGameObject: a plain game object as a carousel page.
using System;
using UnityEngine;

namespace com.beltelor.TLPLib.Components.ui {
  public readonly struct CarouselGameObject : ICarouselItem, IEquatable<CarouselGameObject> {
    public GameObject gameObject { get; }

    public CarouselGameObject(GameObject gameObject) { this.gameObject = gameObject; }

    public static implicit operator CarouselGameObject(GameObject gameObject) => new CarouselGameObject(gameObject);

    public bool Equals(CarouselGameObject other) => gameObject == other.gameObject;
    public override bool Equals(object obj) => obj is CarouselGameObject other && Equals(other);
    public override int GetHashCode() => gameObject == null ? 0 : gameObject.GetHashCode();
  }
}
