/*
 * Block type that is neither replaceable nor destroyable; it overrides the base class default of
 * destroyable.
 */
using System;
using com.beltelor.TLPLib.unity_serialization;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Block Type Undestroyable")]
  public class BlockTypeUndestroyable : BlockType {
    public override bool replaceable => false;
    public override bool destroyable => false;
  }
}
