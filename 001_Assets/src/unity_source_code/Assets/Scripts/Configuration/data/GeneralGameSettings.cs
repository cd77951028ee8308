/*
 * Describes where ads may appear across game screens. GeneralGameSettings lists the screens that
 * show a banner, maps screens to offerwall options and carries two start-screen toggles.
 * ShowOfferwallScreenOpts holds a ban mode per ad network and decides whether a given offerwall
 * may be shown. BanModeExts supplies the check that compares a ban mode with whether the
 * offerwall's functions are game-handled (left) or SDK-handled (right).
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Configuration;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Configuration
{
    public struct ShowOfferwallScreenOpts : IEquatable<ShowOfferwallScreenOpts> {
        public readonly Dictionary<AdNetwork, BanMode> bannedAdNetworks;

        public ShowOfferwallScreenOpts(Dictionary<AdNetwork, BanMode> bannedAdNetworks) {
            this.bannedAdNetworks = bannedAdNetworks;
        }

        public bool Equals(ShowOfferwallScreenOpts other) {
            // SequenceEqual compares the two dictionaries' entries pairwise in their enumeration
            // order, so the entry counts must also match.
            return bannedAdNetworks.SequenceEqual(other.bannedAdNetworks);
        }

        public override bool Equals(object obj) {
            if (obj is null) return false;
            return obj is ShowOfferwallScreenOpts opts && Equals(opts);
        }

        public override int GetHashCode() {
            unchecked {
                return (bannedAdNetworks != null ? bannedAdNetworks.GetHashCode() : 0) * 397;
            }
        }

        public static bool operator ==(ShowOfferwallScreenOpts left, ShowOfferwallScreenOpts right) {
            return left.Equals(right);
        }

        public static bool operator !=(ShowOfferwallScreenOpts left, ShowOfferwallScreenOpts right) {
            return !left.Equals(right);
        }

        public override string ToString() =>
            $"{nameof(ShowOfferwallScreenOpts)}[{nameof(bannedAdNetworks)}: " +
            $"{bannedAdNetworks.mkStringEnum(", ")}" +
            "]";

        /// <summary>
        /// GameHandled bans only game-handled offerwalls and SDKHandled only SDK-handled ones,
        /// while Both bans either kind; see BanModeExts.matches.
        /// </summary>
        public enum BanMode { GameHandled, SDKHandled, Both }

        /// <summary>
        /// A network with no ban entry is always shown. Otherwise the offerwall is shown only when
        /// its ban mode does not match its functions. For example, a GameHandled ban hides a
        /// game-handled (left) offerwall but still shows an SDK-handled (right) one.
        /// </summary>
        public bool shouldShowOfferwall(LorvarelOfferwall ow) =>
            bannedAdNetworks.get(ow.network).fold(true, _ => !_.matches(ow.fns));
    }

    public static class BanModeExts {
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as: Both, or GameHandled with a left
        /// value, or SDKHandled with a right value.
        /// </summary>
        public static bool matches(this ShowOfferwallScreenOpts.BanMode mode, Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> e) =>
            mode == ShowOfferwallScreenOpts.BanMode.Both || mode == ShowOfferwallScreenOpts.BanMode.GameHandled && e.isLeft ||
            mode == ShowOfferwallScreenOpts.BanMode.SDKHandled && e.isRight;
    }

    public struct GeneralGameSettings
    {
        public readonly bool alwaysRefreshBanner;
        /// <summary>
        /// An immutable set, so the banner screens cannot change after construction.
        /// </summary>
        public readonly ImmutableHashSet<ScreensEnum> showBannerScreens;
        public readonly Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens;
        public readonly bool startScreenMoreGamesEnabled;
        public readonly bool startScreenRateUsEnabled;

        public GeneralGameSettings(bool alwaysRefreshBanner, ImmutableHashSet<ScreensEnum> showBannerScreens,
            Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens, bool startScreenMoreGamesEnabled, bool startScreenRateUsEnabled)
        {
            this.alwaysRefreshBanner = alwaysRefreshBanner;
            this.showBannerScreens = showBannerScreens;
            this.showOfferwallScreens = showOfferwallScreens;
            this.startScreenMoreGamesEnabled = startScreenMoreGamesEnabled;
            this.startScreenRateUsEnabled = startScreenRateUsEnabled;
        }

        public override string ToString()
        {
            return $"{nameof(GeneralGameSettings)}[{nameof(alwaysRefreshBanner)}: {alwaysRefreshBanner}, " +
                   $"{nameof(showBannerScreens)}: {showBannerScreens.mkStringEnum(", ")}, " +
                   $"{nameof(showOfferwallScreens)}: {showOfferwallScreens.mkStringEnum(", ")}, " +
                   $"{nameof(startScreenMoreGamesEnabled)}: {startScreenMoreGamesEnabled}, " +
                   $"{nameof(startScreenRateUsEnabled)}: {startScreenRateUsEnabled}, " +
                   "]";
        }
    }
}
