/*
 * Moves a UI element endlessly between its parent's top and bottom edges at a constant speed, at a
 * random horizontal position each time. The movement starts the first time the parent has a usable
 * width.
 */
using UnityEngine;
using com.beltelor.TLPLib.Concurrent;
using UnityEngine.EventSystems;
using DG.Tweening;
using com.beltelor.TLPLib.Functional;

namespace Assets.Code.Screens.Bindings
{
    public class FloatingBubble : UIBehaviour
    {
        [SerializeField] private RectTransform rt;
        [SerializeField] float speed = 1f;

        Rect parentRect;
        bool started, isOnTop;

        /// <summary>
        /// Both a parent change and a size change refresh the cached parent rect.
        /// </summary>
        protected override void OnTransformParentChanged() => parentChanged();
        protected override void OnRectTransformDimensionsChange() => parentChanged();

        void parentChanged()
        {
            foreach (var rect in F.opt(transform.parent as RectTransform))
            {
                parentRect = rect.rect;
                // A parent narrower than one unit isn't laid out yet, so the start waits for a
                // later size change.
                if (parentRect.width < 1) return;
                // The started flag keeps the tween chain from starting twice. Later calls only
                // update parentRect, which the next leg then uses.
                if (!started)
                {
                    started = true;
                    tween();
                }
            }
        }

        void tween()
        {
            var p = rt.anchoredPosition;
            var hSize = rt.sizeDelta.y / 2;
            var wSize = rt.sizeDelta.x / 2;

            // The half sizes inset the target so the whole element stays inside the parent. The
            // target x is random within that range, and y alternates between the two insets.
            var r = new Vector2(Random.Range(wSize, parentRect.width - wSize),
                isOnTop ? hSize : parentRect.height - hSize);

            isOnTop = !isOnTop;
            var dist = Vector2.Distance(r, p);
            // Speed is in units per second: a leg of 300 units at speed 1 takes 300 seconds.
            var time = dist / speed;

            // OnComplete calls tween again, so each leg starts the next one.
            rt.DOAnchorPos(r, time).OnComplete(tween).SetEase(Ease.Linear);
        }
    }
}
