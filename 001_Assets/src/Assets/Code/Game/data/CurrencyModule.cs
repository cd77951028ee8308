/*
 * An asset that gathers the coin economy setup: the list of coin purchases, prefabs for the
 * lottery, coin view, buy-box button, screens, daily rewards and buy coins dialog, plus the coin
 * sprite and level coin data. A menu entry creates the asset, the inspector fills it, and other
 * code reads it through read-only properties. Validation ties the purchase list to the dialog,
 * because the number of coin IAPs must match the number of buttons the dialog prefab shows.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

using Assets.Code.Daily;
using System;
using AdvancedInspector;
using com.beltelor.TLPLib.Utilities;

namespace Assets.Code.GameType {
    [CreateAssetMenu(menuName = "Game/Currency module"), AdvancedInspector(true)]
    public class CurrencyModule : ScriptableObject, OnObjectValidate {
        [SerializeField, FormerlySerializedAs("buyCoins")]
        List<VirtualCurrencyIAP> _buyCoins;

        [SerializeField]
        private LotteryScreenPrefab _lotteryScreen;

        [SerializeField]
        private GameCoinsViewPrefab _gameCoinsView;

        [SerializeField]
        private BuyBoxButtonPrefab _lotteryButton;

        [SerializeField]
        private BuyCoinsScreenPrefab _buyCoinsScreen;
        
        [SerializeField]
        private BuyBoxScreenPrefab _buyBoxScreen;

        [SerializeField]
        private DailyRewardsPrefab _dailyRewards;

        [SerializeField]
        private BuyCoinsDialogBindingPrefab _buyCoinsDialog;

        [SerializeField]
        private Sprite _gameCoinSprite;

        [SerializeField, NotNull]
        private LevelCoinsData _levelCoinsData;

        /// <summary>
        /// A field initializer cannot refer to the instance field _buyCoins, so the lazy value is
        /// set up here; the lambda reads _buyCoins when the value is evaluated, not when the object
        /// is constructed.
        /// </summary>
        private CurrencyModule() {
            _buyCoinsL = F.lazy(() => ImmutableList.CreateRange(_buyCoins));
        }

        readonly LazyVal<ImmutableList<VirtualCurrencyIAP>> _buyCoinsL;
        /// <summary>
        /// Reading this forces the lazy value through strict and returns the immutable copy of the
        /// serialized list.
        /// </summary>
        public ImmutableList<VirtualCurrencyIAP> buyCoins => _buyCoinsL.strict;

        /// <summary>
        /// Yields at most one error; for example, four coin IAPs against a dialog prefab with three
        /// buttons reports both counts, while equal counts yield nothing.
        /// </summary>
        public IEnumerable<ErrorMsg> onObjectValidate(UnityEngine.Object containingComponent) {
            if (buyCoins.Count != _buyCoinsDialog.prefab.buyCoinsButtonCount) {
                yield return new ErrorMsg($"Buy coins IAP purchase count ({buyCoins.Count}) " +
                                          $"should be == to button count in the buy coins dialog " +
                                          $"({_buyCoinsDialog.prefab.buyCoinsButtonCount})!");
            }
        }

        /// <summary>
        /// Each wrapper fixes TagPrefab to one component type as a plain serializable class, so
        /// Unity can store it in a field.
        /// </summary>
        [Serializable]
        public class LotteryScreenPrefab : TagPrefab<LotteryScreen> { }

        [Serializable]
        public class GameCoinsViewPrefab : TagPrefab<GameCoinsView> { }

        [Serializable]
        public class BuyBoxButtonPrefab : TagPrefab<BuyBoxButton> { }

        [Serializable]
        public class BuyCoinsScreenPrefab : TagPrefab<BuyCoinsScreen> { }

        [Serializable]
        public class BuyBoxScreenPrefab : TagPrefab<BuyBoxScreen> { }

        [Serializable]
        public class DailyRewardsPrefab : TagPrefab<DailyRewards> { }

        [Serializable]
        public class BuyCoinsDialogBindingPrefab : TagPrefab<BuyCoinsDialogBinding> { }

        public LotteryScreenPrefab lotteryScreen => _lotteryScreen;

        public GameCoinsViewPrefab gameCoinsView => _gameCoinsView;

        public BuyBoxButtonPrefab lotteryButton => _lotteryButton;

        public BuyCoinsScreenPrefab buyCoinsScreen => _buyCoinsScreen;
        public BuyBoxScreenPrefab buyBoxScreen => _buyBoxScreen;

        public DailyRewardsPrefab dailyRewards => _dailyRewards;

        public BuyCoinsDialogBindingPrefab buyCoinsDialog => _buyCoinsDialog;

        public Sprite gameCoinSprite => _gameCoinSprite;
        
        public LevelCoinsData levelCoinsData => _levelCoinsData;
    }
}
