/*
 * Block type usable as a crafting input; it is never replaceable.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Block Type Craftable")]
  public class BlockTypeCraftable : BlockType {
    public override bool replaceable => false;
  }
}
