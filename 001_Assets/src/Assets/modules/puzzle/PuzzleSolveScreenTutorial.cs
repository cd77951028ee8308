/*
 * Shows a looping hint on the puzzle solve screen: a hand moves to a puzzle piece, drags a
 * half-transparent copy of it to an end point, and then both fade out. Init builds the copy and
 * the tween sequence in its constructor and starts them, and finishTutorial tears them down. The
 * MonoBehaviour only holds the scene references and the hand's offset from the piece.
 */
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.modules.puzzle {
  public class PuzzleSolveScreenTutorial : MonoBehaviour {
    [SerializeField, NotNull] private Transform handTransform;
    [SerializeField, NotNull] private Transform animationStartPoint;
    [SerializeField, NotNull] private Transform animationEndPoint;
    [SerializeField, NotNull] private Image handImage;
    [SerializeField] private Vector3 handOffsetFromPuzzle;

    /// <summary>
    /// Each Init owns one clone and one endless sequence, and the loop has no end of its own, so
    /// finishTutorial must be called to stop it.
    /// </summary>
    public class Init {
      private const float HAND_TO_PUZZLE_TIME = 1;
      private const float FADE_TIME = .5f;
      private const float DRAG_TIME = 1;

      private readonly PuzzleSolveScreenTutorial backing;

      private readonly Sequence animationSequence;

      readonly DraggablePuzzlePart clone;

      public Init(PuzzleSolveScreenTutorial backing, DraggablePuzzlePart puzzlePiece) {
        this.backing = backing;
        clone = clonePuzzlePiece(puzzlePiece);

        // The hand starts invisible at the start point so that the first step can fade it in while
        // it moves.
        backing.handImage.applyAlpha(0);
        backing.handTransform.position = backing.animationStartPoint.position;
        backing.handTransform.gameObject.SetActive(true);

        var handToPuzzle =
          DOTween.Sequence()
            .Append(
              backing.handTransform
              .DOMove(puzzlePiece.transform.position + backing.handOffsetFromPuzzle, HAND_TO_PUZZLE_TIME, false))
            .Join(
              backing.handImage
              .DOFade(1, FADE_TIME)
            ).SetEase(Ease.InSine)
            .Pause();

        var dragSequence =
          DOTween.Sequence()
            .Append(
              backing.handTransform
              .DOMove(backing.animationEndPoint.position + backing.handOffsetFromPuzzle, DRAG_TIME, false))
            .Join(
              clone.transform
              .DOMove(backing.animationEndPoint.position, DRAG_TIME, false)
            ).SetEase(Ease.Linear)
            .Pause();

        var fadeOutSequence =
          DOTween.Sequence()
          .Append(
            backing.handImage
            .DOFade(0, FADE_TIME)
          ).Join(
            clone.renderer.material
            .DOFade(0, FADE_TIME)
          ).Pause();

        // Each loop lasts 2.5 s: 1 s for the hand to reach the piece, 1 s of drag and 0.5 s of
        // fade; SetLoops(-1) repeats it forever.
        animationSequence =
          handToPuzzle
          .Append(dragSequence)
          .Append(fadeOutSequence)
          .SetLoops(-1);

        animationSequence.Play();
      }

      public void finishTutorial() {
        Object.Destroy(clone.gameObject);
        backing.handTransform.gameObject.SetActive(false);
        // Kill(false) stops the sequence without jumping it to its end state.
        animationSequence.Kill(false);
      }

      private static void applyAlpha(Renderer renderer, float alpha) {
        // Reading renderer.material gives this renderer its own material instance, so the source
        // piece's material is left unchanged.
        var newColor = renderer.material.color.withAlpha(alpha);
        renderer.material.color = newColor;
      }


      private DraggablePuzzlePart clonePuzzlePiece(DraggablePuzzlePart puzzlePiece) {
        var clone = Object.Instantiate(puzzlePiece);
        clone.glowCanvas.gameObject.SetActive(false);

        // Turns off raycasting on the clone's click receiver, if it has one, so the copy does not
        // take clicks.
        foreach (var x in F.opt(clone.gameObject.GetComponent<InvisibleUIClickEventsReceiver>())) {
          x.raycastTarget = false;
        }

        // Parented beside the hand without keeping world position, then placed back at the piece's
        // world position.
        clone.transform.SetParent(backing.handTransform.transform.parent, false);
        clone.transform.position = puzzlePiece.transform.position;
        applyAlpha(clone.renderer, 0.5f);
        return clone;
      }
    }
  }
}
