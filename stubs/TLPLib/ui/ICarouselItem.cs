// Replacement of the library's ICarouselItem: what a Carousel lays out.
using UnityEngine;

namespace com.beltelor.TLPLib.Components.ui {
  public interface ICarouselItem {
    GameObject gameObject { get; }
  }
}
