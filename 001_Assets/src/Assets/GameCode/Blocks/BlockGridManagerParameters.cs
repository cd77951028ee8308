/*
 * Serialized settings for the block grid: two movement tick intervals and a crafting table. args
 * packs the tick intervals, the given spawners and three instance trackers into the grid manager's
 * argument object.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
    [Serializable]
    public class BlockGridManagerParameters {
        [SerializeField]
        float _liquidMoveTickSeconds = 0.1f;
        [SerializeField]
        float _sandMoveTickSeconds = 0.2f;
        [SerializeField, NotNull]
        BlocksCraftingTable _craftingTable;

        /// <summary>
        /// Each tracker parameter left null falls back to the matching type's static instances, so
        /// callers pass a tracker only to override that default.
        /// </summary>
        public BlockGridManager.BlockGridManagerArgs args(
            CreatureSpawner[] creatureSpawners,
            com.beltelor.TLPLib.Data.ActiveInstanceTracker<Block> blockInstances = null,
            com.beltelor.TLPLib.Data.ActiveInstanceTracker<BlackHole> blackholeInstances = null,
            com.beltelor.TLPLib.Data.ActiveInstanceTracker<BlockStream> blockStreamInstances = null
        ) => new BlockGridManager.BlockGridManagerArgs(
            _liquidMoveTickSeconds,
            _sandMoveTickSeconds,
            creatureSpawners,
            blockInstances ?? Block.instances,
            blackholeInstances ?? BlackHole.instances,
            blockStreamInstances ?? BlockStream.instances
        );

        public BlocksCraftingTable craftingTable => _craftingTable;
    }
}
