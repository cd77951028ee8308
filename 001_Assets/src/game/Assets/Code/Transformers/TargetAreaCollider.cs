/*
 * Keeps a list of colliders with a given tag that are inside a trigger body, each paired with its
 * component of type A. Trigger-enter adds pairs and trigger-exit removes them by collider.
 * closestTarget first drops entries whose collider is destroyed or inactive, then returns the
 * component nearest a point.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.TLPLib.dispose;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using static com.beltelor.TLPLib.Functional.F;
using IListExts = com.beltelor.TLPLib.Extensions.IListExts;

namespace Assets.Code.Transformers {
  public class TargetAreaCollider<A> where A : MonoBehaviour {
    readonly List<Tpl<Collider2D, A>> targets = new List<Tpl<Collider2D, A>>();
    readonly string tag;

    public TargetAreaCollider(IDisposableTracker tracker, Rigidbody2D colliderBody, string tag) {
      this.tag = tag;
      var go = colliderBody.gameObject;      
      go.EnsureComponent<TriggerEnter2D>().triggerEnter
        .filter(isRightTag)
        .subscribe(tracker, c => {
          // Colliders without an A component are ignored. A collider that enters twice is listed
          // twice, and its exit removes every entry for it.
          foreach (var t in F.opt(c.GetComponent<A>()))
            targets.Add(F.t(c, t));
        });
      go.EnsureComponent<TriggerExit2D>().triggerExit
        .filter(isRightTag)
        .subscribe(tracker, c => targets.RemoveAll(_ => _._1 == c));
    }

    bool isRightTag(Collider2D collider) =>
      collider.CompareTag(tag);

    void removeInvalidTargets() =>
      targets.RemoveAll(_ => !_._1 || !_._1.isActiveAndEnabled);

    public Option<A> closestTarget(Vector3 to) {
      removeInvalidTargets();

      if (targets.nonEmpty()) {
        var closest = targets[0]._2;
        // Starting at MaxValue lets the first target win the first comparison. Squared distances
        // keep the same ordering as true distances without computing square roots.
        var closestDist = float.MaxValue;

        foreach (var t in targets) {
          var dist = (t._1.transform.position - to).sqrMagnitude;
          if (dist < closestDist) {
            closest = t._2;
            closestDist = dist;
          }
        }

        return closest.some();
      }
      else return none<A>();
    }
  }
}
