/*
 * Defines three serializable value types for car-customization settings. The first is a single
 * flag. The second is a fraction paired with a cap on unlocked parts. The third nests both
 * alongside a coin price and a tutorial flag. Each type compares field by field, has == and !=
 * operators that forward to that comparison, and builds its hash with the same
 * multiply-by-397-then-XOR chain. The aggregate's Equals and GetHashCode call the nested types'
 * own members, so changing a nested type's fields also changes how the aggregate compares and
 * hashes.
 */
using System;
using com.beltelor.TLPLib.Configuration;

namespace Assets.Code.Configuration
{
    [Serializable]
    public struct PartUnlocksForAllCarsCfg : IEquatable<PartUnlocksForAllCarsCfg>
    {
        public bool value;

        public PartUnlocksForAllCarsCfg(bool value)
        {
            this.value = value;
        }

        public override string ToString() => $"{nameof(PartUnlocksForAllCarsCfg)}(value: {value})";

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 0;
                // With a zero seed the multiply drops out, so the hash is just the bool's own
                // hash: 1 for true, 0 for false.
                hashCode = (hashCode * 397) ^ value.GetHashCode();
                return hashCode;
            }
        }

        public bool Equals(PartUnlocksForAllCarsCfg other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            return obj is PartUnlocksForAllCarsCfg cfg && Equals(cfg);
        }

        /// <summary>
        /// Both operators forward to Equals(T), so == and Equals can never disagree.
        /// </summary>
        public static bool operator ==(PartUnlocksForAllCarsCfg left, PartUnlocksForAllCarsCfg right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PartUnlocksForAllCarsCfg left, PartUnlocksForAllCarsCfg right)
        {
            return !left.Equals(right);
        }
    }

    [Serializable]
    public struct PercentOfCarPartsUnlockedFromGroupByDefault : IEquatable<PercentOfCarPartsUnlockedFromGroupByDefault>
    {
        public float value;
        public uint maxCarPartsUnlocked;

        public PercentOfCarPartsUnlockedFromGroupByDefault(float value, uint maxCarPartsUnlocked) {
            this.value = value;
            this.maxCarPartsUnlocked = maxCarPartsUnlocked;
        }

        public override string ToString() => $"{nameof(PercentOfCarPartsUnlockedFromGroupByDefault)}(value: {value}, maxCarPartsUnlocked: {maxCarPartsUnlocked})";

        public override int GetHashCode()
        {
            // unchecked lets the 397 multiplications and the uint cast wrap on overflow instead of
            // throwing when the build enables overflow checking.
            unchecked
            {
                var hashCode = 0;
                hashCode = (hashCode * 397) ^ value.GetHashCode();
                // The uint is reinterpreted as an int; inside unchecked, a value above
                // int.MaxValue wraps to a negative, e.g. 4294967295 becomes -1.
                hashCode = (hashCode * 397) ^ (int) maxCarPartsUnlocked;
                return hashCode;
            }
        }

        public bool Equals(PercentOfCarPartsUnlockedFromGroupByDefault other)
        {
            // float.Equals is used rather than ==, so two NaN values count as equal and a config
            // holding NaN still equals itself, matching GetHashCode.
            return value.Equals(other.value) && maxCarPartsUnlocked == other.maxCarPartsUnlocked;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            return obj is PercentOfCarPartsUnlockedFromGroupByDefault cfg && Equals(cfg);
        }

        public static bool operator ==(PercentOfCarPartsUnlockedFromGroupByDefault left, PercentOfCarPartsUnlockedFromGroupByDefault right)
            => left.Equals(right);

        public static bool operator !=(PercentOfCarPartsUnlockedFromGroupByDefault left, PercentOfCarPartsUnlockedFromGroupByDefault right)
            => !left.Equals(right);
    }

    [Serializable]
    public struct CarCustomizationCfg : IEquatable<CarCustomizationCfg>
    {
        public PartUnlocksForAllCarsCfg partUnlocksForAllCarsCfg;
        public PercentOfCarPartsUnlockedFromGroupByDefault percentOfCarPartsUnlockedFromGroupByDefault;
        public uint baseCoinPrice;
        public bool showCustomizationTutorial;

        public CarCustomizationCfg(
            PartUnlocksForAllCarsCfg partUnlocksForAllCarsCfg,
            PercentOfCarPartsUnlockedFromGroupByDefault percentOfCarPartsUnlockedFromGroupByDefault,
            uint baseCoinPrice,
            bool showCustomizationTutorial
        ) {
            this.partUnlocksForAllCarsCfg = partUnlocksForAllCarsCfg;
            this.percentOfCarPartsUnlockedFromGroupByDefault = percentOfCarPartsUnlockedFromGroupByDefault;
            this.baseCoinPrice = baseCoinPrice;
            this.showCustomizationTutorial = showCustomizationTutorial;
        }

        public override string ToString() =>
            $"{nameof(CarCustomizationCfg)}(" + 
                $"{nameof(partUnlocksForAllCarsCfg)}: {partUnlocksForAllCarsCfg}, " + 
                $"{nameof(percentOfCarPartsUnlockedFromGroupByDefault)}: {percentOfCarPartsUnlockedFromGroupByDefault}, " +
                $"{nameof(baseCoinPrice)}: {baseCoinPrice}, " +
                $"{nameof(showCustomizationTutorial)}: {showCustomizationTutorial}" +
            ")";

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = 0;
                // The running hash is multiplied by 397 before each field is mixed in, so the same
                // values in a different field order give a different hash. Each nested struct
                // contributes the hash from its own GetHashCode.
                hashCode = (hashCode * 397) ^ partUnlocksForAllCarsCfg.GetHashCode();
                hashCode = (hashCode * 397) ^ percentOfCarPartsUnlockedFromGroupByDefault.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) baseCoinPrice;
                hashCode = (hashCode * 397) ^ showCustomizationTutorial.GetHashCode();
                return hashCode;
            }
        }

        public bool Equals(CarCustomizationCfg other)
        {
            // Two configs are equal only when every nested config and scalar matches. The
            // percentage part uses the nested type's Equals, so it inherits that type's NaN
            // handling.
            return
                partUnlocksForAllCarsCfg.Equals(other.partUnlocksForAllCarsCfg)
                && percentOfCarPartsUnlockedFromGroupByDefault.Equals(other.percentOfCarPartsUnlockedFromGroupByDefault)
                && baseCoinPrice == other.baseCoinPrice
                && showCustomizationTutorial.Equals(other.showCustomizationTutorial);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            return obj is CarCustomizationCfg cfg && Equals(cfg);
        }

        public static bool operator ==(CarCustomizationCfg left, CarCustomizationCfg right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(CarCustomizationCfg left, CarCustomizationCfg right)
        {
            return !left.Equals(right);
        }
    }

}
