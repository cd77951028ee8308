/*
 * Plays a set of particle systems and finds the particle component for a car. The lookup first
 * searches the player car's sprites, then the car object. Only when both searches come up empty
 * does it create a fallback instance.
 */
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public abstract class CarParticles : MonoBehaviour {
    [SerializeField] protected ParticleSystem[] particles;

    public void play() {
      foreach (var p in particles) {
        p.Play();
      }
    }

    // try a car first
    // default to our prefab
    public static CarParticlesComponent getCarParticles<CarParticlesComponent>(
      Car car, BaseCar.PlayerCar playerCar, CarParticlesComponent fallbackParticlesPrefab, Vector2 fallbackParticlesOffset
    ) where CarParticlesComponent : CarParticles {
      // The sprites search is tried before the car object, so a component on the sprites wins when
      // both have one.
      return (playerCar.sprites.GetComponentInChildrenOption<CarParticlesComponent>() || car.GetComponentInChildrenOption<CarParticlesComponent>())
        .getOrElse(() => {
          // Runs only when both searches find nothing, and each such call creates a new instance
          // under the body placement spot.
          var particles = Object.Instantiate(
            fallbackParticlesPrefab, playerCar.sprites.bodyPlacement.placementSpot.transform
          );

          particles.transform.localPosition = fallbackParticlesOffset;

          return particles;
        });
    }
  }
}
