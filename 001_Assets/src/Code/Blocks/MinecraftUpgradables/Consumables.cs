/*
 * Groups eleven consumable upgrade models, each wrapped with a block type, into one immutable
 * object, and derives from them a uniform Consumable per kind, a set of all those values and a set
 * of their block types. The constructor stores the typed models first, converts each to its
 * generic form through two nested toGeneric calls, and then builds both sets from the converted
 * values, so every derived field is fixed once construction ends. Callers select a kind through
 * the byte-backed Type enum, either through the indexer or through getBlockType. The map method
 * projects the eleven generic values into a Consumables<A>, which is a plain per-kind record
 * indexed by the same enum. Both classes compare and hash field by field.
 */
using System;
using System.Collections.Immutable;
using System.Linq;

namespace Code.Blocks.MinecraftUpgradables {
    /// <summary>
    /// Holds the strongly typed model for each consumable kind next to its generic Consumable form.
    /// All fields are readonly and assigned only in the constructor, so an instance never changes
    /// after it is built.
    /// </summary>
    public class Consumables : IEquatable<Consumables> {

        /// <summary>
        /// Typed source models, one per kind. Each pairs an UpgradeModel of that kind's upgrade
        /// data and priced data with a block type.
        /// </summary>
        public readonly WithBlockType<UpgradeModel<TntUpgradeData,             TntUpgradeDataWithPrice>>             tnt;
        public readonly WithBlockType<UpgradeModel<NukeUpgradeData,            NukeUpgradeDataWithPrice>>            nuke;
        /// <summary>
        /// waterBomb and lavaBomb share the ItemBomb data types, so only the field, and not the
        /// type, tells them apart.
        /// </summary>
        public readonly WithBlockType<UpgradeModel<ItemBombUpgradeData,        ItemBombUpgradeDataWithPrice>>        waterBomb;
        public readonly WithBlockType<UpgradeModel<ItemBombUpgradeData,        ItemBombUpgradeDataWithPrice>>        lavaBomb;
        public readonly WithBlockType<UpgradeModel<GoldenDuckUpgradeData,      GoldenDuckUpgradeDataWithPrice>>      goldenDuck;
        public readonly WithBlockType<UpgradeModel<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice>> creatureSpawner;
        public readonly WithBlockType<UpgradeModel<RocketUpgradeData,          RocketUpgradeDataWithPrice>>          rocket;
        /// <summary>
        /// drill reuses the Rocket data types, so it has the same C# type as rocket.
        /// </summary>
        public readonly WithBlockType<UpgradeModel<RocketUpgradeData,          RocketUpgradeDataWithPrice>>          drill;
        public readonly WithBlockType<UpgradeModel<SpongeUpgradeData,          SpongeUpgradeDataWithPrice>>          sponge;
        public readonly WithBlockType<UpgradeModel<TurretUpgradeData,          TurretUpgradeDataWithPrice>>          turret;
        public readonly WithBlockType<UpgradeModel<LaserUpgradeData,           LaserUpgradeDataWithPrice>>           laser;

        /// <summary>
        /// Backed by byte, with the eleven members numbered 0 (Tnt) to 10 (Laser). A value cast
        /// outside that range reaches the default branches below and throws.
        /// </summary>
        public enum Type : byte { Tnt, Nuke, WaterBomb, LavaBomb, GoldenDuck, CreatureSpawner, Rocket, Drill, Sponge, Turret, Laser }
        /// <summary>
        /// Returns the generic Consumable for a kind. For example, this[Type.Drill] yields
        /// drillGeneric. getBlockType, by contrast, reads the typed field.
        /// </summary>
        public Consumable this[Type value] {
            get {
                switch (value) {
                    case Type.Tnt:             return tntGeneric;
                    case Type.Nuke:            return nukeGeneric;
                    case Type.WaterBomb:       return waterBombGeneric;
                    case Type.LavaBomb:        return lavaBombGeneric;
                    case Type.GoldenDuck:      return goldenDuckGeneric;
                    case Type.CreatureSpawner: return creatureSpawnerGeneric;
                    case Type.Rocket:          return rocketGeneric;
                    case Type.Drill:           return drillGeneric;
                    case Type.Sponge:          return spongeGeneric;
                    case Type.Turret:          return turretGeneric;
                    case Type.Laser:           return laserGeneric;
                    // Handles enum values that name no member, such as (Type)11, by throwing
                    // ArgumentOutOfRangeException.
                    default: throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }
            }
        }

        /// <summary>
        /// Generic forms of the eleven typed fields, in the same order. The indexer, map, all and
        /// blockTypes all read these fields rather than the typed ones.
        /// </summary>
        public readonly Consumable tntGeneric, nukeGeneric, waterBombGeneric, lavaBombGeneric, goldenDuckGeneric, creatureSpawnerGeneric, rocketGeneric, drillGeneric, spongeGeneric, turretGeneric, laserGeneric;
        
        /// <summary>
        /// Built from the eleven generic values. Because it is a hash set, any two that compare
        /// equal are stored once, so its count can fall below eleven.
        /// </summary>
        public readonly ImmutableHashSet<Consumable> all;
        /// <summary>
        /// Block types collected from all. Kinds that share a block type collapse into a single
        /// entry.
        /// </summary>
        public readonly ImmutableHashSet<BlockType> blockTypes;

        public Consumables(WithBlockType<UpgradeModel<TntUpgradeData, TntUpgradeDataWithPrice>> tnt, WithBlockType<UpgradeModel<NukeUpgradeData, NukeUpgradeDataWithPrice>> nuke, WithBlockType<UpgradeModel<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice>> waterBomb, WithBlockType<UpgradeModel<ItemBombUpgradeData, ItemBombUpgradeDataWithPrice>> lavaBomb, WithBlockType<UpgradeModel<GoldenDuckUpgradeData, GoldenDuckUpgradeDataWithPrice>> goldenDuck, WithBlockType<UpgradeModel<CreatureSpawnerUpgradeData, CreatureSpawnerUpgradeDataWithPrice>> creatureSpawner, WithBlockType<UpgradeModel<RocketUpgradeData, RocketUpgradeDataWithPrice>> rocket, WithBlockType<UpgradeModel<RocketUpgradeData, RocketUpgradeDataWithPrice>> drill, WithBlockType<UpgradeModel<SpongeUpgradeData, SpongeUpgradeDataWithPrice>> sponge, WithBlockType<UpgradeModel<TurretUpgradeData, TurretUpgradeDataWithPrice>> turret, WithBlockType<UpgradeModel<LaserUpgradeData, LaserUpgradeDataWithPrice>> laser) {
            // The typed fields are stored before the conversions below run, although those
            // conversions read the parameters and not the fields.
            this.tnt = tnt;
            this.nuke = nuke;
            this.waterBomb = waterBomb;
            this.lavaBomb = lavaBomb;
            this.goldenDuck = goldenDuck;
            this.creatureSpawner = creatureSpawner;
            this.rocket = rocket;
            this.drill = drill;
            this.sponge = sponge;
            this.turret = turret;
            this.laser = laser;

            // This single local is handed unchanged to every inner toGeneric call below.
            ConsumableUpgradeDataWithVisual genericModels = null;
            // Works from the inside out. It converts the model's upgradable to its generic form,
            // passes that into a.toGeneric on the model, then calls withA on the wrapper to
            // produce the Consumable. Each of the following lines repeats this pattern for one
            // kind.
            tntGeneric             = tnt            .withA(tnt            .a.toGeneric(tnt            .a.upgradable.toGeneric(genericModels)));
            nukeGeneric            = nuke           .withA(nuke           .a.toGeneric(nuke           .a.upgradable.toGeneric(genericModels)));
            waterBombGeneric       = waterBomb      .withA(waterBomb      .a.toGeneric(waterBomb      .a.upgradable.toGeneric(genericModels)));
            lavaBombGeneric        = lavaBomb       .withA(lavaBomb       .a.toGeneric(lavaBomb       .a.upgradable.toGeneric(genericModels)));
            goldenDuckGeneric      = goldenDuck     .withA(goldenDuck     .a.toGeneric(goldenDuck     .a.upgradable.toGeneric(genericModels)));
            creatureSpawnerGeneric = creatureSpawner.withA(creatureSpawner.a.toGeneric(creatureSpawner.a.upgradable.toGeneric(genericModels)));
            rocketGeneric          = rocket         .withA(rocket         .a.toGeneric(rocket         .a.upgradable.toGeneric(genericModels)));
            drillGeneric           = drill          .withA(drill          .a.toGeneric(drill          .a.upgradable.toGeneric(genericModels)));
            spongeGeneric          = sponge         .withA(sponge         .a.toGeneric(sponge         .a.upgradable.toGeneric(genericModels)));
            turretGeneric          = turret         .withA(turret         .a.toGeneric(turret         .a.upgradable.toGeneric(genericModels)));
            laserGeneric           = laser          .withA(laser          .a.toGeneric(laser          .a.upgradable.toGeneric(genericModels)));

            all = ImmutableHashSet.Create(tntGeneric, nukeGeneric, waterBombGeneric, lavaBombGeneric, goldenDuckGeneric, creatureSpawnerGeneric, rocketGeneric, drillGeneric, spongeGeneric, turretGeneric, laserGeneric);
            // Reads each Consumable's item.blockType. The block type therefore comes from the
            // converted value, not from the typed wrapper that getBlockType uses.
            blockTypes = all.Select(_ => _.item.blockType).ToImmutableHashSet();
        }

        /// <summary>
        /// Calls mapper once for each generic value, in argument order from tnt to laser, since C#
        /// evaluates arguments left to right. It places each result in the slot of the same name in
        /// a new Consumables&lt;A&gt;, so result[t] equals mapper(this[t]) for every t.
        /// </summary>
        public Consumables<A> map<A>(Fn<Consumable, A> mapper) => new Consumables<A>(mapper(tntGeneric), mapper(nukeGeneric), mapper(waterBombGeneric), mapper(lavaBombGeneric), mapper(goldenDuckGeneric), mapper(creatureSpawnerGeneric), mapper(rocketGeneric), mapper(drillGeneric), mapper(spongeGeneric), mapper(turretGeneric), mapper(laserGeneric));
        /// <summary>
        /// Returns the block type stored on the typed wrapper for a kind. It throws for values
        /// outside the enum the same way the indexer does.
        /// </summary>
        public BlockType getBlockType(Type type) {
            switch (type) {
                case Type.Tnt:             return tnt.blockType;
                case Type.Nuke:            return nuke.blockType;
                case Type.WaterBomb:       return waterBomb.blockType;
                case Type.LavaBomb:        return lavaBomb.blockType;
                case Type.GoldenDuck:      return goldenDuck.blockType;
                case Type.CreatureSpawner: return creatureSpawner.blockType;
                case Type.Rocket:          return rocket.blockType;
                case Type.Drill:           return drill.blockType;
                case Type.Sponge:          return sponge.blockType;
                case Type.Turret:          return turret.blockType;
                case Type.Laser:           return laser.blockType;
                default: throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Prints the typed fields first, then the generic fields, then both sets, so the output
        /// grows with every model's own ToString.
        /// </summary>
        public override string     ToString  () => $"{nameof(Consumables)}({nameof(tnt)}: {tnt}, {nameof(nuke)}: {nuke}, {nameof(waterBomb)}: {waterBomb}, {nameof(lavaBomb)}: {lavaBomb}, {nameof(goldenDuck)}: {goldenDuck}, {nameof(creatureSpawner)}: {creatureSpawner}, {nameof(rocket)}: {rocket}, {nameof(drill)}: {drill}, {nameof(sponge)}: {sponge}, {nameof(turret)}: {turret}, {nameof(laser)}: {laser}, {nameof(tntGeneric)}: {tntGeneric}, {nameof(nukeGeneric)}: {nukeGeneric}, {nameof(waterBombGeneric)}: {waterBombGeneric}, {nameof(lavaBombGeneric)}: {lavaBombGeneric}, {nameof(goldenDuckGeneric)}: {goldenDuckGeneric}, {nameof(creatureSpawnerGeneric)}: {creatureSpawnerGeneric}, {nameof(rocketGeneric)}: {rocketGeneric}, {nameof(drillGeneric)}: {drillGeneric}, {nameof(spongeGeneric)}: {spongeGeneric}, {nameof(turretGeneric)}: {turretGeneric}, {nameof(laserGeneric)}: {laserGeneric}, {nameof(all)}: {all}, {nameof(blockTypes)}: {blockTypes})";
        /// <summary>
        /// Mixes fields in declaration order as h = (h * 397) ^ fieldHash. Multiplication wraps
        /// because of unchecked. For example, starting from 0 with a tnt hash of 5 and a nuke hash
        /// of 3, the result is 5 and then 5 * 397 ^ 3 = 1985 ^ 3 = 1986. Swapping the order would
        /// give a different value.
        /// </summary>
        public override int        GetHashCode() { unchecked {
            var hashCode = 0;
            // Null typed fields count as 0 here. The generic fields further down are hashed
            // without a null check.
            hashCode = (hashCode * 397) ^ (this.tnt             == null ? 0 : this.tnt            .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.nuke            == null ? 0 : this.nuke           .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.waterBomb       == null ? 0 : this.waterBomb      .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.lavaBomb        == null ? 0 : this.lavaBomb       .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.goldenDuck      == null ? 0 : this.goldenDuck     .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.creatureSpawner == null ? 0 : this.creatureSpawner.GetHashCode());
            hashCode = (hashCode * 397) ^ (this.rocket          == null ? 0 : this.rocket         .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.drill           == null ? 0 : this.drill          .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.sponge          == null ? 0 : this.sponge         .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.turret          == null ? 0 : this.turret         .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.laser           == null ? 0 : this.laser          .GetHashCode());
            hashCode = (hashCode * 397) ^ this.tntGeneric            .GetHashCode();
            hashCode = (hashCode * 397) ^ this.nukeGeneric           .GetHashCode();
            hashCode = (hashCode * 397) ^ this.waterBombGeneric      .GetHashCode();
            hashCode = (hashCode * 397) ^ this.lavaBombGeneric       .GetHashCode();
            hashCode = (hashCode * 397) ^ this.goldenDuckGeneric     .GetHashCode();
            hashCode = (hashCode * 397) ^ this.creatureSpawnerGeneric.GetHashCode();
            hashCode = (hashCode * 397) ^ this.rocketGeneric         .GetHashCode();
            hashCode = (hashCode * 397) ^ this.drillGeneric          .GetHashCode();
            hashCode = (hashCode * 397) ^ this.spongeGeneric         .GetHashCode();
            hashCode = (hashCode * 397) ^ this.turretGeneric         .GetHashCode();
            hashCode = (hashCode * 397) ^ this.laserGeneric          .GetHashCode();
            // Both sets are hashed with their own GetHashCode, which for ImmutableHashSet is not
            // content-based, so this term matches only for the same set instance.
            hashCode = (hashCode * 397) ^ (this.all       == null ? 0 : this.all      .GetHashCode());
            hashCode = (hashCode * 397) ^ (this.blockTypes == null ? 0 : this.blockTypes.GetHashCode());
            return hashCode;
        } }
        /// <summary>
        /// Compares every typed field, then every generic field, then the two sets, and stops at
        /// the first mismatch. The sets are compared with their own Equals, which for
        /// ImmutableHashSet is reference equality, so two separately built instances are equal here
        /// only if they share the same set objects.
        /// </summary>
        public bool     Equals    (Consumables other) => tnt.Equals(other.tnt) && nuke.Equals(other.nuke) && waterBomb.Equals(other.waterBomb) && lavaBomb.Equals(other.lavaBomb) && goldenDuck.Equals(other.goldenDuck) && creatureSpawner.Equals(other.creatureSpawner) && rocket.Equals(other.rocket) && drill.Equals(other.drill) && sponge.Equals(other.sponge) && turret.Equals(other.turret) && laser.Equals(other.laser) && tntGeneric.Equals(other.tntGeneric) && nukeGeneric.Equals(other.nukeGeneric) && waterBombGeneric.Equals(other.waterBombGeneric) && lavaBombGeneric.Equals(other.lavaBombGeneric) && goldenDuckGeneric.Equals(other.goldenDuckGeneric) && creatureSpawnerGeneric.Equals(other.creatureSpawnerGeneric) && rocketGeneric.Equals(other.rocketGeneric) && drillGeneric.Equals(other.drillGeneric) && spongeGeneric.Equals(other.spongeGeneric) && turretGeneric.Equals(other.turretGeneric) && laserGeneric.Equals(other.laserGeneric) && all.Equals(other.all) && blockTypes.Equals(other.blockTypes);
        /// <summary>
        /// Rejects null and non-Consumables arguments, returns true at once for the same reference,
        /// and otherwise defers to the typed Equals.
        /// </summary>
        public override bool Equals    (object obj) => !ReferenceEquals(null, obj) && (ReferenceEquals(this, obj) || obj is Consumables && Equals((Consumables) obj));
        /// <summary>
        /// Goes through static object.Equals, which returns true when both sides are null or the
        /// same reference and false when only one is null, before calling the override above.
        /// </summary>
        public static   bool operator == (Consumables left, Consumables right) => Equals(left, right);
        public static   bool operator != (Consumables left, Consumables right) => !Equals(left, right);
    }

    /// <summary>
    /// A record holding one value of type A per consumable kind. It is produced by Consumables.map
    /// and indexed by the same Consumables.Type enum.
    /// </summary>
    public class Consumables<A> : IEquatable<Consumables<A>> {
        /// <summary>
        /// Slot names and order match the typed fields of Consumables, and map fills them one to
        /// one.
        /// </summary>
        public readonly A tnt, nuke, waterBomb, lavaBomb, goldenDuck, creatureSpawner, rocket, drill, sponge, turret, laser;
        /// <summary>
        /// Maps each enum member to the slot of the same name. Values outside 0 to 10 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public A this[Consumables.Type value] { get {
            switch (value) {
                case Consumables.Type.Tnt:             return tnt;
                case Consumables.Type.Nuke:            return nuke;
                case Consumables.Type.WaterBomb:       return waterBomb;
                case Consumables.Type.LavaBomb:        return lavaBomb;
                case Consumables.Type.GoldenDuck:      return goldenDuck;
                case Consumables.Type.CreatureSpawner: return creatureSpawner;
                case Consumables.Type.Rocket:          return rocket;
                case Consumables.Type.Drill:           return drill;
                case Consumables.Type.Sponge:          return sponge;
                case Consumables.Type.Turret:          return turret;
                case Consumables.Type.Laser:           return laser;
                default: throw new ArgumentOutOfRangeException(nameof(value), value, null);
            }
        } }
        /// <summary>
        /// The parameter order is the order map passes its results in. Reordering the parameters
        /// here would silently put values into the wrong slots.
        /// </summary>
        public Consumables(A tnt, A nuke, A waterBomb, A lavaBomb, A goldenDuck, A creatureSpawner, A rocket, A drill, A sponge, A turret, A laser) {
            this.tnt = tnt;
            this.nuke = nuke;
            this.waterBomb = waterBomb;
            this.lavaBomb = lavaBomb;
            this.goldenDuck = goldenDuck;
            this.creatureSpawner = creatureSpawner;
            this.rocket = rocket;
            this.drill = drill;
            this.sponge = sponge;
            this.turret = turret;
            this.laser = laser;
        }

        /// <summary>
        /// The prefix is nameof(Consumables), so the output reads "Consumables(" without the type
        /// argument.
        /// </summary>
        public override string ToString  () => $"{nameof(Consumables)}({nameof(tnt)}: {tnt}, {nameof(nuke)}: {nuke}, {nameof(waterBomb)}: {waterBomb}, {nameof(lavaBomb)}: {lavaBomb}, {nameof(goldenDuck)}: {goldenDuck}, {nameof(creatureSpawner)}: {creatureSpawner}, {nameof(rocket)}: {rocket}, {nameof(drill)}: {drill}, {nameof(sponge)}: {sponge}, {nameof(turret)}: {turret}, {nameof(laser)}: {laser})";
        /// <summary>
        /// Uses the same 397-multiply and XOR mixing as the non-generic class, over the eleven
        /// slots in declaration order, with null slots counted as 0.
        /// </summary>
        public override int GetHashCode() { unchecked {
            var hashCode = 0;
            hashCode = (hashCode * 397) ^ (tnt             == null ? 0 : tnt            .GetHashCode());
            hashCode = (hashCode * 397) ^ (nuke            == null ? 0 : nuke           .GetHashCode());
            hashCode = (hashCode * 397) ^ (waterBomb       == null ? 0 : waterBomb      .GetHashCode());
            hashCode = (hashCode * 397) ^ (lavaBomb        == null ? 0 : lavaBomb       .GetHashCode());
            hashCode = (hashCode * 397) ^ (goldenDuck      == null ? 0 : goldenDuck     .GetHashCode());
            hashCode = (hashCode * 397) ^ (creatureSpawner == null ? 0 : creatureSpawner.GetHashCode());
            hashCode = (hashCode * 397) ^ (rocket          == null ? 0 : rocket         .GetHashCode());
            hashCode = (hashCode * 397) ^ (drill           == null ? 0 : drill          .GetHashCode());
            hashCode = (hashCode * 397) ^ (sponge          == null ? 0 : sponge         .GetHashCode());
            hashCode = (hashCode * 397) ^ (turret          == null ? 0 : turret         .GetHashCode());
            hashCode = (hashCode * 397) ^ (laser           == null ? 0 : laser          .GetHashCode());
            return hashCode;
        } }
        /// <summary>
        /// Compares the slots in declaration order by calling Equals on this instance's value of
        /// each slot, and stops at the first slot that differs.
        /// </summary>
        public bool     Equals    (Consumables<A> other) => tnt.Equals(other.tnt) && nuke.Equals(other.nuke) && waterBomb.Equals(other.waterBomb) && lavaBomb.Equals(other.lavaBomb) && goldenDuck.Equals(other.goldenDuck) && creatureSpawner.Equals(other.creatureSpawner) && rocket.Equals(other.rocket) && drill.Equals(other.drill) && sponge.Equals(other.sponge) && turret.Equals(other.turret) && laser.Equals(other.laser);
        /// <summary>
        /// Accepts only a Consumables&lt;A&gt; with the same A. A Consumables&lt;B&gt; of another
        /// type argument is never equal, even when its slot values are equal.
        /// </summary>
        public override bool Equals    (object obj) => !ReferenceEquals(null, obj) && (ReferenceEquals(this, obj) || obj is Consumables<A> && Equals((Consumables<A>) obj));
        /// <summary>
        /// Like the non-generic operators, this resolves nulls and identical references through
        /// static object.Equals before reaching the typed comparison.
        /// </summary>
        public static   bool operator == (Consumables<A> left, Consumables<A> right) => Equals(left, right);
        public static   bool operator != (Consumables<A> left, Consumables<A> right) => !Equals(left, right);
    }
}
