/*
 * Asset that holds the list of all block types. The first read of blockTypes wraps the serialized
 * array as a non-empty immutable array and caches it for later reads.
 */
using System.Collections.Immutable;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/All Block Types")]
  public class AllBlockTypes : ScriptableObject {
    [SerializeField, NotNull, NonEmpty] BlockType[] _blockTypes;

    Option<NonEmpty<ImmutableArray<BlockType>>> __blockTypes = F.none_;

    public NonEmpty<ImmutableArray<BlockType>> blockTypes {
      get {
        // The cache is filled only once, so edits to _blockTypes after the first read are not
        // seen, since ToImmutableArray copies the elements.
        if (__blockTypes.isNone)
          __blockTypes = _blockTypes.ToImmutableArray().toNonEmpty();
        return __blockTypes.__unsafeGetValue;
      }
    }
  }
}
