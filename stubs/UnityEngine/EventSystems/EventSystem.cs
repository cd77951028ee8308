// Stand-in for UnityEngine.EventSystems.EventSystem with its standalone input module and raycasters: in its Update
// it reads the pointer from Input, finds the object under it and sends the pointer messages as the engine does.
// Under the pointer: first the UI graphics that take raycasts (canvases are taken as screen-space overlay, so a
// graphic's world rectangle is in screen pixels; the one drawn last wins; one scaled to nothing covers nothing),
// then the 2D colliders seen by the cameras that have a Physics2DRaycaster, then the 3D colliders seen by those that
// have a PhysicsRaycaster.
using System;
using System.Linq;

namespace UnityEngine.EventSystems {
  public class EventSystem : UIBehaviour {
    /// <summary>The scene's active event system.</summary>
    public static EventSystem current => FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);

    PointerEventData pressData;
    GameObject pressed, clickable, dragged;

    void Update() {
      var position = (Vector2) Input.mousePosition;
      if (Input.GetMouseButtonDown(0)) {
        var hit = raycast(position);
        pressData = new PointerEventData { position = position };
        pressed = execute<IPointerDownHandler>(hit, h => h.OnPointerDown(pressData));
        clickable = handlerOf<IPointerClickHandler>(hit);
        dragged = handlerOf<IDragHandler>(hit);
      }
      else if (pressData != null && Input.GetMouseButton(0) && position != pressData.position) {
        pressData.delta = position - pressData.position;
        pressData.position = position;
        execute<IDragHandler>(dragged, h => h.OnDrag(pressData));
      }
      if (pressData != null && Input.GetMouseButtonUp(0)) {
        var data = pressData;
        data.delta = position - data.position;
        data.position = position;
        pressData = null;
        execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
        if (clickable != null && handlerOf<IPointerClickHandler>(raycast(position)) == clickable)
          execute<IPointerClickHandler>(clickable, h => h.OnPointerClick(data));
      }
    }

    static GameObject raycast(Vector2 screen) {
      var graphic = FindObjectsOfType<UI.Graphic>()
        .Where(g => g.enabled && g.raycastTarget && g.rectTransform != null && g.rectTransform.lossyScale.x != 0
                    && g.rectTransform.lossyScale.y != 0) // scaled to nothing, it covers no pixel
        .Where(g => g.rectTransform.rect.Contains((Vector2) g.rectTransform.InverseTransformPoint(screen)))
        .OrderBy(g => g.GetComponentInParent<Canvas>()?.sortingOrder ?? 0)
        .ThenBy(g => drawOrder(g.transform))
        .LastOrDefault();
      if (graphic != null) return graphic.gameObject;
      return FindObjectsOfType<Physics2DRaycaster>().Where(r => r.isActiveAndEnabled)
        .Select(r => r.raycast(screen)).FirstOrDefault(c => c != null)?.gameObject
        ?? FindObjectsOfType<PhysicsRaycaster>().Where(r => r.isActiveAndEnabled)
          .Select(r => r.raycast(screen)).FirstOrDefault(c => c != null)?.gameObject;
    }

    /// <summary>The path of sibling indices from the root: UI is drawn in this order.</summary>
    static string drawOrder(Transform t) =>
      t.parent == null ? "" : drawOrder(t.parent) + "/" + t.parent.children.IndexOf(t).ToString("D6");

    /// <summary>The object from the hit up its parents whose active scripts handle the event.</summary>
    static GameObject handlerOf<H>(GameObject hit) where H : class {
      for (var t = hit?.transform; t != null; t = t.parent)
        if (handlers<H>(t.gameObject).Any()) return t.gameObject;
      return null;
    }

    static H[] handlers<H>(GameObject go) where H : class =>
      go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<H>().ToArray();

    static GameObject execute<H>(GameObject hit, Action<H> send) where H : class {
      var target = handlerOf<H>(hit);
      if (target != null)
        foreach (var h in handlers<H>(target))
          try { send(h); }
          catch (Exception e) { StandIn.EngineLoop.report(e); }
      return target;
    }
  }
}
