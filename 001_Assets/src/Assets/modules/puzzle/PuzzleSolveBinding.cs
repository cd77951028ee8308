/*
 * Builds a jigsaw-style puzzle screen from a PuzzleBox: for each grid cell the Init constructor
 * instantiates a draggable part and, when slot settings are present, a mesh outline of its slot,
 * laid out on a square grid inside the puzzle zone. Each cell's PartState lives in a reactive
 * dictionary keyed by grid coordinate. Drag callbacks change those states and fire the configured
 * code events, and refreshPartVisuals re-parents and restyles parts to match them. A derived
 * completion value turns true once every cell is Slotted, which brings the full image to the
 * front. Retry resets all cells to Collected, and Dispose removes subscriptions and the created
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Concurrent;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.unity_serialization;
using DG.Tweening;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.UI;
using Events = Assets.modules.code_events.Events;

namespace Assets.modules.puzzle {
  public class PuzzleSolveBinding : MonoBehaviour {
    [NotNull, SerializeField] private PuzzlePolylinesBinding polylines;
    [NotNull, SerializeField] private DraggablePuzzlePart puzzlePartPrefab;

    [NotNull, SerializeField] private RectTransform puzzleZone;
    [NotNull, SerializeField] private RectTransform partsContainer;
    [NotNull, SerializeField] private RectTransform slottedPartsContainer;
    [NotNull, SerializeField] private UIClickForwarder retry;
    [NotNull, SerializeField] private RawImage puzzleImage;
    [NotNull, SerializeField] private Canvas puzzleImageCanvas;
    [NotNull, SerializeField] private PuzzleSolveScreenTutorial tutorialBacking;

    [Serializable]
    public class UnityOptionPartSlots : UnityOption<PartSlots> { }

    /// <summary>
    /// Settings for the slot outlines drawn under the parts: the container they go in, their
    /// material and the contour scale passed to the parts generator.
    /// </summary>
    [Serializable]
    public class PartSlots {
      [SerializeField, NotNull] private RectTransform _slotsContainer;
      public RectTransform slotsContainer => _slotsContainer;

      [SerializeField, NotNull] private Material _slotMaterial;
      public Material slotMaterial => _slotMaterial;

      [SerializeField]
      /// <summary>
      /// How big is the contour related to the puzzle part size.
      /// </summary>
      private float _contourSize;
      public float contourSize => _contourSize;
    }
    /// <summary>
    /// When this option is empty, the foreach in the constructor runs zero times and no slot
    /// objects are created.
    /// </summary>
    [NotNull, SerializeField] private UnityOptionPartSlots partSlotsOpt;

    /// <summary>
    /// Ensures that a part will be first rendered in slots container, then on a puzzle zone and then on top of the draggable parts container
    /// </summary>
    public enum RenderOrder : byte {
      /// <summary>
      /// These values are used directly as sorting orders: slots 0, slotted parts 1, draggable
      /// parts 2 plus their list index, so with 6 parts the tray uses orders 2 to 7 and each sits
      /// above every slotted part.
      /// </summary>
      Slot = 0,
      SlottedPart,
      DraggablePart
    }

    /// <summary>
    /// NotCollected parts are hidden, Collected parts wait in the tray and can be dragged, and
    /// Slotted parts sit in their grid cell.
    /// </summary>
    public enum PartState : byte {
      NotCollected,
      Collected,
      Slotted
    }
    
    [NotNull, SerializeField, CreateDerived]
    private Events.CodeEvent[] onAnyPiecePickedUp = Events.CodeEvent.empty;

    [NotNull, SerializeField, CreateDerived]
    private Events.CodeEvent[] onAnyPieceMatched = Events.CodeEvent.empty;

    [NotNull, SerializeField, CreateDerived]
    private Events.CodeEvent[] onAnyPieceReleasedWithoutAMatch = Events.CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private Events.CodeEvent[] onPuzzleCompleted = Events.CodeEvent.empty;
    
    /// <summary>
    /// Length in seconds of the pick-up and release tweens.
    /// </summary>
    private const float ANIMATIONS_DURATION = 0.3f;

    public class Init : IDisposable {
      private readonly DisposableTracker dt = new DisposableTracker();
      /// <summary>
      /// Shuffled after creation, so list index is not grid order; the index sets each tray part's
      /// sorting order.
      /// </summary>
      private readonly List<DraggablePuzzlePart.Init> draggableParts = new List<DraggablePuzzlePart.Init>();
      private readonly List<GameObject> slotGos = new List<GameObject>();
      private Option<PuzzleSolveScreenTutorial.Init> tutorialOpt = F.none<PuzzleSolveScreenTutorial.Init>();
      /// <summary>
      /// Only the snap-to-slot move tweens from onCorrectPlace are stored here, so retry can kill
      /// them.
      /// </summary>
      private readonly List<Tween> tweens = new List<Tween>();
      private readonly PuzzleSolveBinding backing;
      /// <summary>
      /// Either built here or the dictionary passed in, used as the same object, so the caller sees
      /// every state change.
      /// </summary>
      public readonly Dictionary<Point2D, IRxRef<PartState>> partStates;

      public UIClickForwarder retryButton => backing.retry;
      
      private void refreshPartVisuals() {
        for (var partIndex = 0; partIndex < draggableParts.Count; partIndex++) {
          var part = draggableParts[partIndex];
          var partState = partStates[part.coordinate];

          // Render the correct parts based on the current `state`.

          var isNotCollected = partState.value == PartState.NotCollected;
          // NotCollected parts are deactivated and skip the rest of the loop.
          part.backing.gameObject.SetActive(!isNotCollected);
          if (isNotCollected) continue;

          var isCollected = partState.value == PartState.Collected;
          // The click receiver and glow are on only while the part is Collected.
          part.invisibleUiClickEventsReceiver.enabled = isCollected;
          part.glow.gameObject.SetActive(isCollected);

          var partRect = (RectTransform) part.backing.transform;
          if (isCollected)
          {
            // Collected parts are stacked at the tray origin, tilted 45 degrees and half size, the
            // same pose the release tween returns them to.
            partRect.SetParent(backing.partsContainer);
            partRect.localPosition = Vector3.zero;
            partRect.rotation = Quaternion.Euler(0, 0, 45);
            partRect.pivot = Vector2.zero;
            partRect.localScale = new Vector2(0.5f, 0.5f);
            part.setSortingOrder((int) RenderOrder.DraggablePart + partIndex);
          }
          else if (partState.value == PartState.Slotted)
          {
            partRect.SetParent(backing.slottedPartsContainer);
            // Same formula as slotLocalPos in the constructor: with 3 columns, 2 rows and a 200
            // high zone, squareEdge is 100, leftPivot 150 and botPivot 100, so cell (2,1) lands at
            // (50, 0).
            partRect.localPosition = new Vector2(-leftPivot + part.coordinate.x * squareEdge, -botPivot + part.coordinate.y * squareEdge);
            partRect.localScale = Vector3.one;
            part.setSortingOrder((int) RenderOrder.SlottedPart);
          }
        }
      }

      /// <summary>
      /// Set in the constructor before the first refreshPartVisuals call, which reads them for
      /// slotted positions.
      /// </summary>
      private readonly float squareEdge;
      private readonly float leftPivot;
      private readonly float botPivot;

      /// <summary>
      /// Combines every cell's "is Slotted" value into one boolean that is true only when all are
      /// Slotted.
      /// </summary>
      public readonly IRxVal<bool> puzzleCompletionRx;
      public Init(
        PuzzleSolveBinding backing,
        PuzzleBox puzzleBox,
        Option<Dictionary<Point2D, IRxRef<PartState>>> _partStates
      ) {
        this.backing = backing;
        // With no states given, every cell starts Collected; a dictionary that is passed in must
        // hold every grid coordinate, or the lookup in the creation loop throws
        // KeyNotFoundException.
        partStates = _partStates.fold(
          () => {
            var partStates = F.dict(
              new Tpl<Point2D, IRxRef<PartState>>[]{}
            );

            for (var x = 0; x < puzzleBox.puzzleColumnCount; x++) {
              for (var y = 0; y < puzzleBox.puzzleRowCount; y++) {
                partStates.Add(new Point2D(x, y), RxRef.a(PartState.Collected));
              }
            }

            return partStates;
          }, (partStates => partStates)
        );

        // Track the puzzle completion
        puzzleCompletionRx = partStates.Select(item => item.Value.map(s => s == PartState.Slotted))
          .traverse(bools => bools.All(b => b));

        // Track the retry button clicks
        
        dt.track(
        backing.retry.onClick.subscribe(gameObject: backing.gameObject, act: _ => {
          // Stored snap tweens are killed first so a part still moving to its slot doesn't keep
          // moving after it is put back in the tray.
          foreach (var tween in tweens) {
            tween.Kill();
          }
          tweens.Clear();
          for (var x = 0; x < puzzleBox.puzzleColumnCount; x++) {
            for (var y = 0; y < puzzleBox.puzzleRowCount; y++) {
              this.partStates[new Point2D(x, y)].value = PartState.Collected;
            }
          }

          refreshPartVisuals();
        }));


        // create puzzle from backing
        var puzzleZoneHeight = backing.puzzleZone.rect.height;
        // Seeded from puzzleBox.seed when present, otherwise from Rng.nowSeed.
        var partsGenerator = new PuzzlePartsGenerator(
          new Rng(puzzleBox.seed.fold(Rng.nowSeed, a => new Rng.Seed(a))),
          puzzleBox.puzzleColumnCount, puzzleBox.puzzleRowCount, puzzleZoneHeight,
          backing.polylines
        );

        // Cells are square and sized from the zone height, so the width comes from the column
        // count rather than the zone's own width.
        squareEdge = puzzleZoneHeight / puzzleBox.puzzleRowCount;
        var puzzleZoneWidth = squareEdge * puzzleBox.puzzleColumnCount;

        leftPivot = puzzleZoneWidth / 2;
        botPivot = backing.puzzleZone.rect.height / 2;

        ((Graphic) backing.puzzleImage).rectTransform.sizeDelta = new Vector2(puzzleZoneWidth, puzzleZoneHeight);
        backing.puzzleImage.texture = puzzleBox.texture;

        // create puzzle parts and their slots

        for (var x = 0; x < puzzleBox.puzzleColumnCount; x++) {
          for (var y = 0; y < puzzleBox.puzzleRowCount; y++) {
            var partState = partStates[new Point2D(x, y)];

            var slotLocalPos = new Vector2(-leftPivot + x * squareEdge, -botPivot + y * squareEdge);

            // Created without a parent; refreshPartVisuals or onCorrectPlace parents it later.
            var go = Instantiate(backing.puzzlePartPrefab);
            
            go.renderer.material.mainTexture = puzzleBox.texture;
            
            go.name = $"part {x}, {y}";

            var rect = (RectTransform) go.transform;
            
            // Declared inside the loop body, so each part's callbacks share their own copy; it is
            // updated on pick-up and read on release.
            var startRectPos = rect.anchoredPosition;

            foreach (var partSlots in backing.partSlotsOpt.value) {
              // One outline per cell, built from the generator's contour for that cell scaled by
              // contourSize.
              slotGos.Add(createMeshedGo(
                  x, y,
                  "slot",
                  partSlots.slotsContainer, slotLocalPos,
                  partsGenerator.getPartContour(x, y, new Percentage(partSlots.contourSize)).__unsafeGetValue,
                  partSlots.slotMaterial,
                  (int) RenderOrder.Slot));
            }
            
            // The generator's inset mesh gives the part its shape, and slotLocalPos is its target
            // position.
            var draggable = new DraggablePuzzlePart.Init(
              go, 
              new Point2D(x, y),
              partsGenerator.getPartInset(x, y).__unsafeGetValue,
              slotLocalPos, 
              backing.puzzleZone,
              squareEdge, 
              onCorrectPlace: () => {
                // Setting Slotted also feeds puzzleCompletionRx; the part is then moved under the
                // slotted container and eased into its cell over one second.
                partState.value = PartState.Slotted;
                rect.SetParent(backing.slottedPartsContainer);
                tweens.Add(rect.DOLocalMove(slotLocalPos, 1, false).SetEase(Ease.OutBack));
                backing.onAnyPieceMatched.invoke();
              },
              onPickUp: () => {
                // Records where the part was taken from, then straightens and enlarges it; the
                // first pick-up ends the tutorial and clears the option, so finishTutorial runs
                // once.
                startRectPos = rect.anchoredPosition;
                rect.DORotateQuaternion(Quaternion.Euler(0, 0, 0), ANIMATIONS_DURATION);
                rect.DOScale(Vector3.one, ANIMATIONS_DURATION);
                foreach (var tut in tutorialOpt) {
                  tut.finishTutorial();
                  tutorialOpt = Option<PuzzleSolveScreenTutorial.Init>.None;
                }
                backing.onAnyPiecePickedUp.invoke();
              },
              onRelease: () => {
                // Returns the part to where it was picked up, restoring the 45-degree, half-size
                // tray pose.
                rect.DOAnchorPos(startRectPos, ANIMATIONS_DURATION);
                rect.DORotateQuaternion(Quaternion.Euler(0, 0, 45), ANIMATIONS_DURATION);
                rect.DOScale(new Vector3(0.5f, 0.5f, 1), ANIMATIONS_DURATION);
                backing.onAnyPieceReleasedWithoutAMatch.invoke();
              }
            );

            draggableParts.Add(draggable);
          }
        }

        // shuffle
        var rnd = Rng.now;
        // Shuffling changes both the tray stacking order and which part the tutorial picks.
        draggableParts.shuffle(ref rnd);

        // Applies the starting states once all parts exist.
        refreshPartVisuals();

        // Show the tutorial on a collected part, when no part has been slotted yet.
        if (partStates.Count(state => state.Value.value == PartState.Slotted) == 0) {
          ASync.NextFrame(() => {
            tutorialOpt = draggableParts
              .find(puzzlePart => partStates[puzzlePart.coordinate].value == PartState.Collected)
              .map(collectedButNotSlotted =>
                new PuzzleSolveScreenTutorial.Init(backing.tutorialBacking, collectedButNotSlotted.backing)
              );
          });
        }

        // When complete, the image canvas moves to sorting order 1 at full opacity; otherwise it
        // sits at -1 at alpha 50 of 255 as a faint guide.
        dt.track(puzzleCompletionRx.subscribe(backing.gameObject, isComplete => {
          if (isComplete) {
            // Completed during this session
            backing.onPuzzleCompleted.invoke();
          }
          backing.puzzleImageCanvas.sortingOrder = isComplete ? 1 : -1;
          backing.puzzleImage.color = isComplete ? Color.white : (Color) new Color32(255, 255, 255, 50);
        }));
      }

      /// <summary>
      /// Disposing the tracker first removes the retry and completion subscriptions before the
      /// objects they touch are destroyed.
      /// </summary>
      public void Dispose() {
        dt.Dispose();
        tweens.Clear();
        foreach (var part in draggableParts) {
          Destroy(part.backing.gameObject);
        }
        draggableParts.Clear();
        foreach (var slotGo in slotGos) {
          Destroy(slotGo);
        }
        slotGos.Clear();
        foreach (var tut in tutorialOpt) {
          tut.finishTutorial();
          tutorialOpt = Option<PuzzleSolveScreenTutorial.Init>.None;
        }
      }

      /// <summary>
      /// Creates a UI-layer object named like "slot 2, 1" under parent at localPos, drawing mesh
      /// with material at the given sorting order.
      /// </summary>
      private static GameObject createMeshedGo(
        int x, int y,
        string namePrefix,
        Transform parent, Vector2 localPos, Mesh mesh,
        Material material, int sortingOrder
      ) {
        var go = new GameObject($"{namePrefix} {x}, {y}", typeof(RectTransform)) {
          layer = (int) Layers.UI,
          transform = {
            parent = parent,
            localPosition = localPos,
            localScale = Vector3.one
          }
        };

        var meshRend = go.AddComponent<MeshRenderer>();
        meshRend.material = material;
        meshRend.sortingOrder = sortingOrder;
        go.AddComponent<MeshFilter>().mesh = mesh;
        return go;
      }
    }
  }
}
