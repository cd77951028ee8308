/*
 * Block type asset whose replaceable flag is always true.
 */
using System;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Block Type Replaceable")]
  public class BlockTypeReplaceable : BlockType {
    public override bool replaceable => true;
  }
}
