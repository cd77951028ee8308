using System;
using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.modules.puzzle {
  /// <summary>
  /// A jigsaw part on the puzzle screen's (screen-space) canvas: the player picks it up, drags it and lets it go.
  /// Its rectangle's pivot is its cell's bottom-left corner; the invisible receiver takes the touches.
  /// </summary>
  public class DraggablePuzzlePart : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {
    [SerializeField, NotNull] MeshRenderer _renderer;
    [SerializeField, NotNull] MeshFilter _meshFilter;
    [SerializeField, NotNull] Canvas _glowCanvas;
    [SerializeField, NotNull] InvisibleUIClickEventsReceiver _clickReceiver;

    public Renderer renderer => _renderer;
    public Canvas glowCanvas => _glowCanvas;

    readonly Subject<PointerEventData> _pointerDown = new Subject<PointerEventData>();
    readonly Subject<PointerEventData> _drag = new Subject<PointerEventData>();
    readonly Subject<PointerEventData> _pointerUp = new Subject<PointerEventData>();

    public void OnPointerDown(PointerEventData eventData) => _pointerDown.push(eventData);
    public void OnDrag(PointerEventData eventData) => _drag.push(eventData);
    public void OnPointerUp(PointerEventData eventData) => _pointerUp.push(eventData);

    public class Init {
      public readonly DraggablePuzzlePart backing;
      public readonly Point2D coordinate;
      readonly RectTransform rect;
      Vector3 grabOffset;

      public InvisibleUIClickEventsReceiver invisibleUiClickEventsReceiver => backing._clickReceiver;
      public Canvas glow => backing._glowCanvas;

      /// <param name="inset">the part's mesh, in its cell's space</param>
      /// <param name="slotLocalPos">where the part belongs, in the puzzle zone's space</param>
      /// <param name="onCorrectPlace">let go nearer its slot than any other slot: the part no longer takes touches</param>
      public Init(
        DraggablePuzzlePart backing, Point2D coordinate, Mesh inset, Vector2 slotLocalPos, RectTransform puzzleZone,
        float squareEdge, Action onCorrectPlace, Action onPickUp, Action onRelease
      ) {
        this.backing = backing;
        this.coordinate = coordinate;
        rect = (RectTransform) backing.transform;
        rect.sizeDelta = new Vector2(squareEdge, squareEdge);
        backing._meshFilter.mesh = inset;

        backing._pointerDown.subscribe(backing.gameObject, e => {
          grabOffset = rect.position - pointerPosition(e);
          onPickUp();
        });
        backing._drag.subscribe(backing.gameObject, e => rect.position = pointerPosition(e) + grabOffset);
        backing._pointerUp.subscribe(backing.gameObject, e => {
          var inZone = (Vector2) puzzleZone.InverseTransformPoint(rect.position);
          if ((inZone - slotLocalPos).magnitude < squareEdge / 2) {
            invisibleUiClickEventsReceiver.enabled = false;
            onCorrectPlace();
          }
          else onRelease();
        });
      }

      /// <summary>The canvas is screen-space overlay: screen pixels are its world units.</summary>
      Vector3 pointerPosition(PointerEventData e) => new Vector3(e.position.x, e.position.y, rect.position.z);

      public void setSortingOrder(int order) {
        backing._renderer.sortingOrder = order;
        backing._glowCanvas.sortingOrder = order;
      }
    }
  }
}
