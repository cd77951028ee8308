/*
 * Groups the inspector-assigned pieces of the box shown after a level finish: the pile texts, the
 * car button, the closed box object, the pop and enabled-box tweens, three particle systems, a
 * coin clicker, a free-coins popup and a spawn count. It holds no logic of its own.
 */
using DG.Tweening;
using JetBrains.Annotations;
using com.beltelor.TLPLib.Extensions;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Screens.LevelFinish {
    public class WinningsBox : MonoBehaviour  {
        [NotNull][FormerlySerializedAs("rigthPileText")] public Text rightPileText;
        [NotNull]                                        public Text leftPileText;
        [NotNull]                                        public CarButtonWon carButton;
        [NotNull]                                        public GameObject boxClosed;
        [NotNull]                                        public DOTweenAnimation boxPopAnimation;
        [NotNull]                                        public ParticleSystem openingFlash;
        [NotNull]                                        public ParticleSystem openingFlashBang;
        [NotNull]                                        public ParticleSystem glitter;
        [NotNull]                                        public CoinClicker coinsToClick;
        [NotNull]                                        public FreeCoinsPopup freeCoinsPopup;
        /// <summary>
        /// Starts as an empty array rather than null, so looping over it is valid even when no
        /// animations are assigned.
        /// </summary>
        [NotNull]                                        public DOTweenAnimation[] enabledBoxAnimations = F.emptyArray<DOTweenAnimation>();
        /// <summary>
        /// This is a plain int with no bounds check here, so zero or a negative value is stored as
        /// given.
        /// </summary>
        public int coinsToSpawn;
    }
}
