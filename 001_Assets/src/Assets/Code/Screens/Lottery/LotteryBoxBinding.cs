/*
 * Holds the Inspector-assigned tweens, particle effects, shine transform, box object and car
 * button for one lottery box, plus a public opened flag.
 */
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Lottery {
  public class LotteryBoxBinding : MonoBehaviour {
    public DOTweenAnimation boxDoTween;
    public DOTweenAnimation boxShake;
    public ParticleSystem openingFlash;
    public ParticleSystem openingFlashBang;
    public Transform spinningShine;
    public ParticleSystem glitter;
    public GameObject box;
    public CarButtonLottery carButton;
    public bool opened;
  }
}
