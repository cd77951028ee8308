/*
 * Defines block types as assets. Each holds an identity stored as bytes, an inventory sprite, a
 * base block prefab, optional mining data and an inventory cap. Subclasses decide whether a type
 * is replaceable and may make it undestroyable. Mining data nests further: a Mineable has hit
 * points, a required tool, a tint and an optional block given to the inventory, which in turn
 * carries an optional effect for when the inventory is full.
 */
using System;
using com.beltelor.TLPLib.Collection;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using AdvancedInspector;

namespace Code.Blocks {
  public abstract class BlockType : ScriptableObject {
    /// <summary>
    /// Must hold exactly 16 bytes, because the guid property builds a Guid from it and that
    /// constructor throws for any other length.
    /// </summary>
    [SerializeField, NotNull, NonEmpty, UniqueValue("BlockType"), HideInInspector]
    private byte[] _guid;
    [SerializeField, NotNull] private Sprite _UIRepresentation;
    [SerializeField, NotNull] private Block _baseBlock;
    /// <summary>
    /// Wrapped in an option, so a block type can have no mining data at all.
    /// </summary>
    [SerializeField, NotNull] private UnityOptionMineable _mineable;
    [SerializeField, Help(type: HelpType.Information, message: 
      "How many blocks can you have in your inventory.\n\n" +
      "This is here, because when you mine a mineable block you might get another kind of block instead of the one you just mined."
    )]
    private uint _maxSizeInInventory = 20;

    public abstract bool replaceable { get; }
    /// <summary>
    /// True unless a subclass overrides it, as BlockTypeUndestroyable does.
    /// </summary>
    public virtual bool destroyable => true;

    /// <summary>
    /// A new Guid is built from the stored bytes on every read.
    /// </summary>
    [Inspect, UsedImplicitly]
    public Guid guid => new Guid(_guid);
    public Sprite UIRepresentation => _UIRepresentation;
    public Block baseBlock => _baseBlock;
    public UnityOptionMineable mineable => _mineable;
    public uint maxSizeInInventory => _maxSizeInInventory;

    /// <summary>
    /// A non-generic subclass gives the Unity serializer a concrete type for the option.
    /// </summary>
    [Serializable]
    public class UnityOptionMineable : UnityOption<Mineable> { }

    [Serializable]
    public class Mineable : IEquatable<Mineable> {
      #pragma warning disable 649
      [SerializeField] private float _blockHp;
      [SerializeField, Help(type: HelpType.Information, message: 
        "Block that you get into inventory"
      )] private UnityOptionObtainableBlock _obtainableBlock;
      [SerializeField] private MiningTools.MiningTool _mineableWith;
      #pragma warning restore 649

      [SerializeField]
      private Color _color = Color.white;
      public Color color => _color;

      public Mineable(float _blockHp, UnityOptionObtainableBlock _obtainableBlock, MiningTools.MiningTool _mineableWith, Color _color) {
        this._blockHp = _blockHp;
        this._obtainableBlock = _obtainableBlock;
        this._mineableWith = _mineableWith;
        this._color = _color;
      }

      [Serializable]
      public class UnityOptionObtainableBlock : UnityOption<ObtainableBlock> { }

      [Serializable]
      public class ObtainableBlock {
        #pragma warning disable 649
        [SerializeField]
        private UnityOptionBlockEffect _inventoryIsFullEffect;
        [SerializeField, NotNull] private BlockType _blockType;
        #pragma warning restore 649

        public UnityOptionBlockEffect inventoryIsFullEffect => _inventoryIsFullEffect;
        public BlockType blockType => _blockType;
      }

      public float blockHp => _blockHp;
      public UnityOptionObtainableBlock obtainableBlock => _obtainableBlock;
      public MiningTools.MiningTool mineableWith => _mineableWith;

      #region Equality

      public override string ToString() => 
        $"{nameof(Mineable)}({nameof(_blockHp)}: {_blockHp}, {nameof(_obtainableBlock)}: {_obtainableBlock}, {nameof(_mineableWith)}: {_mineableWith}, {nameof(_color)}: {_color})";

      /// <summary>
      /// Combines all four fields with the multiply-by-397 and xor pattern. It runs inside
      /// unchecked, so overflow wraps instead of throwing.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = _blockHp.GetHashCode();
          hashCode = (hashCode * 397) ^ (_obtainableBlock?.GetHashCode() ?? 0);
          hashCode = (hashCode * 397) ^ _mineableWith.GetHashCode();
          hashCode = (hashCode * 397) ^ _color.GetHashCode();
          return hashCode;
        }
      }
      /// <summary>
      /// Two Mineables are equal only when hit points, obtainable block, tool and color all match.
      /// </summary>
      public bool Equals(Mineable other) => 
        _blockHp.Equals(other._blockHp) && 
        _obtainableBlock.Equals(other._obtainableBlock) && 
        _mineableWith.Equals(other._mineableWith) && 
        _color.Equals(other._color);
      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        return obj is Mineable && Equals((Mineable) obj);
      }
      /// <summary>
      /// object.Equals handles null on either side before calling the overridden Equals, so two
      /// nulls compare equal.
      /// </summary>
      public static bool operator ==(Mineable left, Mineable right) => object.Equals(left, right);
      public static bool operator !=(Mineable left, Mineable right) => !object.Equals(left, right);

      #endregion
    }
  }
}
