/*
 * Marks sand as a block type that reports itself as moving.
 */
using UnityEngine;

namespace Code.Blocks {
	public class SandBlock : Block {
		public override bool isMovingBlock => true;
	}
}
