/*
 * Asset that holds the list of all creature prefabs. The first read of creaturePrefabs wraps the
 * serialized array as a non-empty immutable array and caches it for later reads.
 */
using System.Collections.Immutable;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/All Creatures")]
  public class AllCreatures : ScriptableObject {
    [SerializeField, NotNull, NonEmpty] Creature[] _creaturePrefabs;

    Option<NonEmpty<ImmutableArray<Creature>>> __creaturePrefabs = F.none_;

    public NonEmpty<ImmutableArray<Creature>> creaturePrefabs {
      get {
        // The cache is filled only once. Because ToImmutableArray copies the elements, later
        // changes to _creaturePrefabs are ignored.
        if (__creaturePrefabs.isNone)
          __creaturePrefabs = _creaturePrefabs.ToImmutableArray().toNonEmpty();
        return __creaturePrefabs.__unsafeGetValue;
      }
    }
  }
}
