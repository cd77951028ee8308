/*
 * Stores crafting recipes as an asset. Each CraftingType names two craftable inputs, a resulting
 * block type and an optional particle effect. lookupFirstValidCraftingCombination asks each
 * recipe, in array order, to match a pair and returns the first match as a
 * CraftingCombinationResult, or none. The result carries the output type and the effect, and
 * spawnVfx instantiates that effect at a given position when one is set.
 */
using System;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using UnityEngine;
using AdvancedInspector;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Block Crafting Table")]
  public class BlocksCraftingTable : ScriptableObject {
    /// <summary>
    /// Outcome of a matched recipe: the block type to create and the effect prefab, if there is
    /// one.
    /// </summary>
    public struct CraftingCombinationResult : IEquatable<CraftingCombinationResult> {
      public readonly BlockType resultingBlockType;
      public readonly Option<ParticleSystem> craftVfx;

      public void spawnVfx(Vector3 craftPosition) {
        // Iterating the option runs the body once when an effect is set and not at all otherwise;
        // the spawned effect has no parent.
        foreach (var prefab in craftVfx) 
          Instantiate(prefab, craftPosition, Quaternion.identity);
      }

      public CraftingCombinationResult(BlockType resultingBlockType, Option<ParticleSystem> craftVfx) {
        this.resultingBlockType = resultingBlockType;
        this.craftVfx = craftVfx;
      }

      #region Equality

      public override string ToString() => 
        $"{nameof(CraftingCombinationResult)}({nameof(resultingBlockType)}: {resultingBlockType}, {nameof(craftVfx)}: {craftVfx})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = resultingBlockType != null ? resultingBlockType.GetHashCode() : 0;
          hashCode = (hashCode * 397) ^ craftVfx.GetHashCode();
          return hashCode;
        }
      }
      public bool Equals(CraftingCombinationResult other) => 
        resultingBlockType.Equals(other.resultingBlockType) && craftVfx.Equals(other.craftVfx);
      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CraftingCombinationResult && Equals((CraftingCombinationResult) obj);
      }
      public static bool operator ==(CraftingCombinationResult left, CraftingCombinationResult right) => left.Equals(right);
      public static bool operator !=(CraftingCombinationResult left, CraftingCombinationResult right) => !left.Equals(right);

      #endregion
    }
  
    [Serializable]
    public struct CraftingType : IEquatable<CraftingType> {
      #pragma warning disable 649
      [SerializeField, NotNull] private BlockTypeCraftable _first;
      [SerializeField, NotNull] private BlockTypeCraftable _second;
      [SerializeField, NotNull] private BlockType _result;
      [SerializeField, NotNull, CreateDerived] private UnityOptionParticleSystem onCraftVfx;
      #pragma warning restore 649
      
      public BlockTypeCraftable first => _first;
      public BlockTypeCraftable second => _second;
      public BlockType result => _result;

      public Option<CraftingCombinationResult> lookup(BlockTypeCraftable a, BlockTypeCraftable b) {
        // Input order does not matter: a recipe with first X and second Y matches both (X, Y) and
        // (Y, X). The inputs are compared with Unity's == on the assets.
        if ((first == a && second == b) || (first == b && second == a)) {
          // The serialized option is converted to a plain Option for the result.
          return F.some(new CraftingCombinationResult(
            _result,
            craftVfx: (Option<ParticleSystem>) onCraftVfx
          ));
        }
        
        return F.none<CraftingCombinationResult>();
      }

      /// <summary>
      /// Unity's bool conversion treats null or destroyed objects as false, so empty slots print as
      /// __none__.
      /// </summary>
      private static string name(BlockType t) => t ? t.name : "__none__";
      public override string ToString() => $"{name(_first)} + {name(_second)} = {name(_result)}";

      public CraftingType(BlockTypeCraftable _first, BlockTypeCraftable _second, BlockType _result, UnityOptionParticleSystem onCraftVfx) {
        this._first = _first;
        this._second = _second;
        this._result = _result;
        this.onCraftVfx = onCraftVfx;
      }

      #region Equality

      /// <summary>
      /// Null fields hash as 0; the rest are mixed with the 397 multiplier under unchecked.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = (_first != null ? _first.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ (_second != null ? _second.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ (_result != null ? _result.GetHashCode() : 0);
          hashCode = (hashCode * 397) ^ (onCraftVfx != null ? onCraftVfx.GetHashCode() : 0);
          return hashCode;
        }
      }
      public bool Equals(CraftingType other) => 
        _first.Equals(other._first) && _second.Equals(other._second) && _result.Equals(other._result) && onCraftVfx.Equals(other.onCraftVfx);
      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CraftingType && Equals((CraftingType) obj);
      }
      public static bool operator ==(CraftingType left, CraftingType right) => left.Equals(right);
      public static bool operator !=(CraftingType left, CraftingType right) => !left.Equals(right);

      #endregion
    }
    
    #pragma warning disable 649
    /// <summary>
    /// Order matters: when two recipes match the same pair, the earlier one wins.
    /// </summary>
    [SerializeField]
    private CraftingType[] _crafting;
    #pragma warning restore 649

    /// <summary>
    /// collectFirst stops at the first recipe that returns some; an empty array or no match gives
    /// none.
    /// </summary>
    public Option<CraftingCombinationResult> lookupFirstValidCraftingCombination(
      BlockTypeCraftable first, BlockTypeCraftable second
    ) => _crafting.collectFirst(recipe => recipe.lookup(first, second));
  }

  /// <summary>
  /// A concrete subclass, so the particle effect option on CraftingType can be serialized.
  /// </summary>
  [Serializable]
  public class UnityOptionParticleSystem : UnityOption<ParticleSystem> { }
}
