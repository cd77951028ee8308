/*
 * Laser block type that keeps the undestroyable, non-replaceable behaviour it inherits.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenuAttribute(menuName = "Minecraft/Block Type Laser")]
  public class BlockTypeLaser : BlockTypeUndestroyable { }
}
