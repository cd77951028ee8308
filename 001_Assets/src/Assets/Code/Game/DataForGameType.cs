/*
 * Holds the per-game settings that a scene object hands to the rest of the game: loading visuals,
 * in-app purchases, car limits, worlds, background audio, optional voice-over and logo, and
 * several on/off switches. Serialized fields are filled in the Unity inspector and read through
 * read-only properties, some wrapped in Option or in small typed wrappers. Subclasses decide
 * mini-game data, customization data and whether the first-time experience is used. allIAPs merges
 * the game's own purchases with one purchase per world so all of them can be checked together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using Assets.Code.MiniGames;
using Assets.Code.Currency;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;

using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Utilities;
using com.beltelor.TLPLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

using com.beltelor.TLPLib.unity_serialization;
using Assets.Code.Ads;
using com.beltelor.TLPLib.Extensions;
using UnityEngine.Events;

namespace Assets.Code.GameType {

	/// <summary>
	/// Some things are static in our game, always.
	/// Other things are game specific. So we just load them from here.
	/// </summary>
	public abstract class DataForGameType : MonoBehaviour, IMB_OnValidate {
		#region Serializable fields

		#region Start

		/// <summary> Image of a 'Loading' text in a fancy painted image </summary>
		[FormerlySerializedAs("loadingText"), Help(HelpType.Info, "Image of a 'Loading' text in a fancy painted image")]
		public Sprite loadingTextImage;

		[Help(HelpType.None, "Outline Color is not used")]
		public GraphicStyle loadingStyle;

		#endregion

		#region Economy

		[FormerlySerializedAs("iaps")]
		public GameIAPs gameIAPs;
		[SerializeField] bool _rewardedAdsAlwaysEnabled;

		/// <summary>
		/// Starts with limits of 60 cars in the game, at least 20 in the first world and at least 4
		/// in each other world, passed to GameCarLimits in that order.
		/// </summary>
		[SerializeField, NotNull]
		UnityOptionGameCarLimits _gameCarLimits = new UnityOptionGameCarLimits(
			F.some(new GameCarLimits(60, 20, 4))
		);

		[SerializeField]
		bool _weeklyWorldUnlockEnabled = true;

		/// <summary>
		/// allIAPs reads iapData from every entry and names each one by its index, so an entry with
		/// no IAP data still yields an item.
		/// </summary>
		[NonEmpty, NotNull] public WorldBinding[] worlds;

		[NotNull]
		public AudioClip backgroundAudio;

		[FormerlySerializedAs("backgrounAudioVolume")]
		public float backgroundAudioVolume = 1f;

		#endregion

		#region Optional

		const string GROUP_OPTIONAL = "Optional";

		[Group(GROUP_OPTIONAL)]
		[SerializeField] SoundModule _voiceOver;

		[Group(GROUP_OPTIONAL)]
		[SerializeField] LogoUIBinding _logoUiPrefab;

		[SerializeField, NotNull]
		Sprite _playIcon;

		#endregion

		#region Backing unvalidated objects
		public GamePrefabs gamePrefabs;
		public TryMoreGamesLORVARELModule tryMoreGamesLORVARELModule;
		#endregion

		#endregion

		#region Derived fields

		public abstract Option<MiniGamesData> miniGamesData { get; }

		public abstract Option<CustomizationData> customizationData { get; }

		public Option<SoundModule> voiceOver => F.opt(_voiceOver);
		public Option<LogoUIBinding> logoUiPrefab => F.opt(_logoUiPrefab);

		public abstract UseFirstTimeExperience useFirstTimeExperience { get; }

		public Sprite playIcon => _playIcon;

		#endregion

		public bool rewardedAdsAlwaysEnabled => _rewardedAdsAlwaysEnabled;

		public UnityOptionGameCarLimits gameCarLimits => _gameCarLimits;

		public bool weeklyWorldUnlockEnabled => _weeklyWorldUnlockEnabled;

		[SerializeField]
		bool _openMapUponPressingNextInLevelFinishedScreen = false;
		/// <summary>
		/// Wraps the serialized flag in a new typed value on each read, so callers receive a named
		/// type rather than a bare bool.
		/// </summary>
		public OpenMapUponPressingNextInLevelFinishedScreen openMapUponPressingNextInLevelFinishedScreen =>
			new OpenMapUponPressingNextInLevelFinishedScreen(
				_openMapUponPressingNextInLevelFinishedScreen
			);
		
		[SerializeField]
		bool _unlockNextWorldUponFinishingLastLevelOfCurrentWorld = false;
		public UnlockNextWorldUponFinishingLastLevelOfCurrentWorld unlockNextWorldUponFinishingLastLevelOfCurrentWorld =>
			new UnlockNextWorldUponFinishingLastLevelOfCurrentWorld(
				_unlockNextWorldUponFinishingLastLevelOfCurrentWorld
			);

		/// <summary>
		/// Unity calls this when the component's values change in the editor; validation is handed
		/// entirely to gameIAPs.
		/// </summary>
		public void OnValidate() => gameIAPs.OnValidate();

		/// <summary>
		/// The three ushort limits are set by the constructor or by Unity's serializer and are only
		/// read afterwards, so each lies in 0 to 65535.
		/// </summary>
		[Serializable]
		public class GameCarLimits {
			[SerializeField] ushort _maxCarsInGame;
			[SerializeField] ushort _minCarsInFirstWorld;
			[SerializeField] ushort _minCarsInOtherWorlds;

			public GameCarLimits(ushort maxCarsInGame, ushort minCarsInFirstWorld, ushort minCarsInOtherWorlds) {
				_maxCarsInGame = maxCarsInGame;
				_minCarsInFirstWorld = minCarsInFirstWorld;
				_minCarsInOtherWorlds = minCarsInOtherWorlds;
			}

			public override string ToString() =>
				$"[max game={maxCarsInGame}, min world 1={minCarsInFirstWorld}, min other={minCarsInOtherWorlds}]";

			public ushort maxCarsInGame => _maxCarsInGame;
			public ushort minCarsInFirstWorld => _minCarsInFirstWorld;
			public ushort minCarsInOtherWorlds => _minCarsInOtherWorlds;
		}

		/// <summary>
		/// A non-generic subclass lets Unity serialize the optional limits as a field, because
		/// Unity does not serialize generic field types directly.
		/// </summary>
		[Serializable]
		public class UnityOptionGameCarLimits : UnityOption<GameCarLimits> {
			public UnityOptionGameCarLimits() { }
			public UnityOptionGameCarLimits(Option<GameCarLimits> value) : base(value) { }
		}

		/// <summary>
		/// Yields the IAPs of gameIAPs for the store's kind first, then one entry per world
		/// labelled by position; for example, two worlds add "worlds[0]" and "worlds[1]".
		/// Subclasses extend the sequence through base.allIAPs.
		/// </summary>
		public virtual IEnumerable<UnvalidatedIAP> allIAPs(IAP.Store store) =>
			gameIAPs.all(store.storeKind)
			.Concat(worlds.Select((w, idx) => new UnvalidatedIAP($"worlds[{idx}]", w.iapData)));
	}
}
