/*
 * Marker component whose inspector help text describes block sprite sizing; its class body holds
 * no code.
 */
using UnityEngine;
using AdvancedInspector;

namespace Code.Blocks {
  [Help(
    type: HelpType.Information, position: HelpPosition.In,
    message: "Minecraft block sprites are sized differently." +
             "This helper script scales and positions spriteRenderers " +
             "of a block so that all block prefabs are uniformly sized")]
  public class BlockSprites : MonoBehaviour {
  }
}
