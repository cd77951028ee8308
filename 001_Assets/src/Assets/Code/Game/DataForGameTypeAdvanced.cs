/*
 * Configures a game type that has a fuel refill purchase with optional sweet pricing for it, and
 * has no mini-games, no customization and no first-time experience.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Assets.Code.MiniGames;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Functional;
using String = System.String;
using UnityEngine;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using UnityEngine.Serialization;
using com.beltelor.TLPLib.unity_serialization;
using com.beltelor.TLPLib.Extensions;

namespace Assets.Code.GameType {
	public class DataForGameTypeAdvanced : DataForGameType {
		[SerializeField, FormerlySerializedAs("refillFuel")]
		ConsumableIAP _refillFuel;

		[SerializeField]
		SweetPricingGroupOption _refillFuelSweetPricing;

		public ConsumableIAP refillFuel => _refillFuel;

		public Option<SweetPricingGroup> refillFuelSweetPricing
			=> _refillFuelSweetPricing;   

		public override Option<MiniGamesData> miniGamesData => Option<MiniGamesData>.None;

		public override Option<Cars.Customizable.CustomizationData>
			customizationData => F.none<Cars.Customizable.CustomizationData>();

		/// <summary>
		/// Appends the refill fuel IAP after every base entry, labelled with the class and property
		/// name, so it is checked alongside the world and game IAPs.
		/// </summary>
		public override IEnumerable<UnvalidatedIAP> allIAPs(IAP.Store store) =>
			base.allIAPs(store).Concat(
				new UnvalidatedIAP(
					$"DataForGameTypeAdvanced.{nameof(refillFuel)}",
					refillFuel
				)
			);

		public override UseFirstTimeExperience useFirstTimeExperience =>
			new UseFirstTimeExperience(false);
	}
}
