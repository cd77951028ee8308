/*
 * Holds the scene references and the per-place trophy settings for a level-finish box. The
 * inspector fills the UI fields and a Trophies value with one TrophyData for each of the first
 * three places. Callers look up the data for a finish result through trophyByPlace.
 */
using System;
using Assets.Code.Models;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Screens.LevelFinish {
    public class WinningBoxRc : MonoBehaviour  {

        [NotNull] public DOTweenAnimation placeTextAnimation;
        [NotNull] public DOTweenAnimation trophyAnimation;
        [NotNull] public Text placeText;
        [NotNull] public Image placeTrophy;
        [NotNull] public Image background;
        
        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved under the unprefixed field names, so
        /// the renamed fields keep their existing inspector data.
        /// </summary>
        [SerializeField][FormerlySerializedAs("trophies")] Trophies _trophies;
        
        [Serializable]
        public struct Trophies {
            [SerializeField][FormerlySerializedAs("first")]  TrophyData _first;
            [SerializeField][FormerlySerializedAs("second")] TrophyData _second;
            [SerializeField][FormerlySerializedAs("third")]  TrophyData _third;

            /// <summary>
            /// Maps the place in FinishData to its slot. For example, place 2 yields some(_second),
            /// while place 0, place 4 or any other value yields none, so callers must handle places
            /// outside the top three.
            /// </summary>
            public Option<TrophyData> trophyByPlace(FinishData data) {
                switch (data.place) {
                    case 1: return F.some(_first);
                    case 2: return F.some(_second);
                    case 3: return F.some(_third);
                    default: return F.none<TrophyData>();
                }
            }

            public TrophyData first => _first;
            public TrophyData second => _second;
            public TrophyData third => _third;
        }

        [Serializable]
        public struct TrophyData {
            [SerializeField][NotNull][FormerlySerializedAs("trophySprite")]  Sprite _trophySprite;
            [SerializeField][NotNull][FormerlySerializedAs("multiplierSprite")]  Sprite _multiplierSprite;
            /// <summary>
            /// No range is enforced here, and percentFromCoinsReward returns the inspector value
            /// unchanged.
            /// </summary>
            [SerializeField] float _percentFromCoinsReward;

            public Sprite trophySprite => _trophySprite;
            public Sprite multiplierSprite => _multiplierSprite;
            public float percentFromCoinsReward => _percentFromCoinsReward;
        }

        public Trophies trophies => _trophies;
    }
}
