/*
 * Serializable inspector data for level coins: two prefabs plus a flag and two enum options, each
 * stored in a private serialized field and exposed through a read-only property. Fields left unset
 * keep their initializers, so collecting defaults to InstantlyAddedToPlayerCoins and the counter
 * defaults to ShowCoinsCollectedInLevel.
 */
using System;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Currency {
    [Serializable]
    public class LevelCoinsData {
        [SerializeField, NotNull] 
        CoinCollectedAnimationPrefab _coinCollectedAnimationPrefab;
        public CoinCollectedAnimationPrefab coinCollectedAnimationPrefab => _coinCollectedAnimationPrefab;

        [SerializeField, NotNull]
        LevelCoinsCounterViewPrefab _coinsCounterPrefab;
        public LevelCoinsCounterViewPrefab coinsCounterPrefab => _coinsCounterPrefab;

        [SerializeField]
        bool _alwaysShowCoinsCounter;
        public bool alwaysShowCoinsCounter => _alwaysShowCoinsCounter;

        [SerializeField]
        CoinsCollectOptions _coinsCollectOptions = CoinsCollectOptions.InstantlyAddedToPlayerCoins;
        public CoinsCollectOptions coinsCollectOptions => _coinsCollectOptions;

        [SerializeField]
        CoinsCounterOptions _coinsCounterOptions = CoinsCounterOptions.ShowCoinsCollectedInLevel;
        public CoinsCounterOptions coinsCounterOptions => _coinsCounterOptions;
    }
}
