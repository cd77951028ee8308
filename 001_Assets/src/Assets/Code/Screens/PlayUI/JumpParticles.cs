/*
 * A jump particle type that adds nothing to CarParticles.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class JumpParticles : CarParticles {
  }
}
