/*
 * Maps the mouse position to how far the pointer sits across hoverZone and can fade an image by
 * that value. Init derives percentageInZone as a reactive value from the mouse; calling
 * changeImageAlpha with a tracker is what makes the image alpha follow its changes. The editor
 * gizmo draws the zone outline and the direction the value falls along.
 */
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using com.beltelor.TLPLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class PointerHoverZoneBinding : MonoBehaviour, IMB_OnDrawGizmosSelected {
    [SerializeField] Image image;
    [SerializeField] RectTransform hoverZone;
    [SerializeField] bool rotate90;

    public void OnDrawGizmosSelected() {
      Vector3[] rectCorners = new Vector3[4];
      hoverZone.GetWorldCorners(rectCorners);

      // GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so normally the
      // origin edge is the left side with the normal pointing right, and with rotate90 it is the
      // bottom edge with the normal pointing up.
      int origin        = rotate90 ? 3 : 0;
      int originLink    = rotate90 ? 0 : 1;
      int normalLink    = rotate90 ? 1 : 2;
      int normalOpposed = rotate90 ? 2 : 3;
      
      Vector3 normalOrigin = (rectCorners[origin] + rectCorners[originLink]) / 2;
      Vector3 normal       =  rectCorners[normalLink] - rectCorners[originLink];
      // The sphere marking the origin edge scales with the object's x scale and is a tenth of the
      // normal's length.
      Gizmos.DrawSphere(normalOrigin, transform.lossyScale.x * normal.magnitude / 10);
      Gizmos.DrawRay(normalOrigin, normal);
      
      Gizmos.color = Color.blue;
      Gizmos.DrawLine(rectCorners[origin], rectCorners[originLink]);
      Gizmos.DrawLine(rectCorners[originLink], rectCorners[normalLink]);
      Gizmos.DrawLine(rectCorners[normalLink], rectCorners[normalOpposed]);
      Gizmos.DrawLine(rectCorners[normalOpposed], rectCorners[origin]);
    }

    public class Init {
      readonly PointerHoverZoneBinding backing;
      public readonly IRxVal<float> percentageInZone;

      public Init(PointerHoverZoneBinding backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse) {
        this.backing = backing;
        percentageInZone = mouse.map(m => {
          Vector2 localPoint = Vector2.zero;
          // Outside the zone the value is 0; inside, the local point is relative to the pivot, so
          // with the pivot on the left edge x = 0 gives 1 and x = width gives 0, and other pivots
          // shift that range.
          return RectTransformUtility.RectangleContainsScreenPoint(backing.hoverZone, m.position, canvasCamera) && 
            RectTransformUtility.ScreenPointToLocalPointInRectangle(backing.hoverZone, m.position, canvasCamera, out localPoint)
              ? 1 - (backing.rotate90 ? localPoint.y / backing.hoverZone.rect.height : localPoint.x / backing.hoverZone.rect.width)
              : 0f;
        });
      }

      private void changeImageAlpha(float f) {
        if (backing.image) backing.image.color = backing.image.color.withAlpha(f);
      }

      /// <summary>
      /// The returned subscription must be kept or tracked to stop the alpha updates; the image is
      /// skipped when unassigned.
      /// </summary>
      public ISubscription changeImageAlpha(IDisposableTracker tracker) => 
        percentageInZone.changedValues().subscribe(tracker, changeImageAlpha);
    }
  }
}
