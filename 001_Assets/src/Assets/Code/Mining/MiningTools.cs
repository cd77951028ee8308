/*
 * Holds the set of mining tools the player owns in a PrefVal under the key "Mining item list",
 * writing each tool as its byte value. Callers test membership with has, grow the set with addItem
 * and can watch changes through set. The static constructor registers debug-console commands to
 * unlock all five tools, clear the set or log it.
 */
using System.Collections.Immutable;
using com.beltelor.TLPLib.Components.DebugConsole;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace Code.Blocks {
	public static class MiningTools {
		static readonly com.beltelor.TLPLib.Data.ISerializedRW<MiningTool> serializedRw =
			SerializedRW.mapTry(SerializedRW.byte_, (byte u) => (MiningTool)u, (MiningTool an) => (byte)an);
		static readonly PrefVal<ImmutableHashSet<MiningTool>> _set =
			PrefVal.player.hashSet<MiningTool>("Mining item list", serializedRw);
		public static IRxVal<ImmutableHashSet<MiningTool>> set => _set;
		
		public enum MiningTool : byte {
			Pickaxe, Axe, Shovel, WaterBucket, LavaBucket
		}

		public static bool has(MiningTool type) { return _set.value.Contains(type); }

		public static void addItem(MiningTool item) {
			// ImmutableHashSet.Add returns a new set, so it must be assigned back to value for the
			// change to take effect; adding a tool already present yields an equal set.
			_set.value = _set.value.Add(item);
		}

		static MiningTools() {
			var registrar = DConsole.instance.registrarFor(
				"MiningTools"
			);
			registrar.register("Unlock all tools", () => {
				addItem(MiningTool.Pickaxe);
				addItem(MiningTool.Axe);
				addItem(MiningTool.Shovel);
				addItem(MiningTool.WaterBucket);
				addItem(MiningTool.LavaBucket);
			});
			registrar.register("Clear all tools", () => _set.clear());
			registrar.register("Log current tools", () => {
				Debug.Log($"MiningTools: {_set.value.mkStringEnum(", ", "[", "]")}");
			});
		}
	}
}
