// Replacement of the library's Carousel: pages (its elements) laid out in a row under its transform, the selected
// page in the middle; moving to another page slides the row there over the next frames.
using System;
using System.Collections.Generic;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Components.Swiping;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;

namespace com.beltelor.TLPLib.Components.ui {
  public class Carousel<A> : MonoBehaviour, IMB_Update where A : ICarouselItem {
    /// <summary>Distance from the selected page to the ones beside it, and between the pages further away.</summary>
    public float SpaceBetweenSelectedAndAdjacentPages = 300, SpaceBetweenOtherPages = 200;
    public float SelectedPageItemsScale = 1, AdjacentToSelectedPageItemsScale = 1, OtherPagesItemsScale = 1;
    /// <summary>Pages further than this from the middle are deactivated.</summary>
    public Option<float> disableDistantElements = Option<float>.None;
    /// <summary>Next from the last page goes to the first, and back.</summary>
    public bool wrapCarouselAround;
    /// <summary>The row stays where it is and swipes and next/previous do nothing (a page can still be selected).</summary>
    public bool freezeCarouselMovement;
    /// <summary>Pages a second the row slides at.</summary>
    [SerializeField] float moveSpeed = 4;

    readonly List<A> elements = new List<A>();
    readonly IRxRef<int> _page = RxRef.a(0);
    readonly IRxRef<Option<A>> _currentElement = RxRef.a(Option<A>.None);
    readonly Subject<Unit> _movementComplete = new Subject<Unit>();
    float position;

    public IRxVal<int> page => _page;
    public IRxVal<Option<A>> currentElement => _currentElement;
    public Reactive.IObservable<Unit> movementComplete => _movementComplete;
    public int elementsCount => elements.Count;
    public bool isMoving => !freezeCarouselMovement && Mathf.Abs(position - _page.value) > 0.001f;

    public int indexOf(A element) => elements.IndexOf(element);

    /// <summary>Changes the pages; the selected page stays within them.</summary>
    public void editElements(Action<List<A>> edit) {
      edit(elements);
      setPage(_page.value);
      forceUpdate();
    }

    public void setPageAnimated(int index) => setPage(index);

    public void setPageInstantly(int index) {
      setPage(index);
      position = _page.value;
      forceUpdate();
    }

    public void nextPage() => movePages(1);
    public void prevPage() => movePages(-1);

    /// <summary>A swipe to the left brings the next page, one to the right the previous one.</summary>
    public void handleCarouselSwipe(SwipeDirection direction) {
      if (direction == SwipeDirection.Left) nextPage();
      else if (direction == SwipeDirection.Right) prevPage();
    }

    void movePages(int by) {
      if (freezeCarouselMovement || elements.Count == 0) return;
      var target = _page.value + by;
      if (wrapCarouselAround) target = (target % elements.Count + elements.Count) % elements.Count;
      setPage(target);
    }

    void setPage(int index) {
      _page.value = elements.Count == 0 ? 0 : Mathf.Clamp(index, 0, elements.Count - 1);
      _currentElement.value = elements.get(_page.value);
    }

    public void Update() {
      if (!isMoving) return;
      var target = _page.value;
      var step = moveSpeed * Time.unscaledDeltaTime;
      position = Mathf.Abs(target - position) <= step ? target : position + Mathf.Sign(target - position) * step;
      forceUpdate();
      if (!isMoving) _movementComplete.push(F.unit);
    }

    /// <summary>Lays the pages out for where the row is now.</summary>
    public void forceUpdate() {
      for (var i = 0; i < elements.Count; i++) {
        var distance = Mathf.Abs(i - position);
        var x = distance <= 1
          ? distance * SpaceBetweenSelectedAndAdjacentPages
          : SpaceBetweenSelectedAndAdjacentPages + (distance - 1) * SpaceBetweenOtherPages;
        var scale = distance <= 1
          ? Mathf.Lerp(SelectedPageItemsScale, AdjacentToSelectedPageItemsScale, distance)
          : Mathf.Lerp(AdjacentToSelectedPageItemsScale, OtherPagesItemsScale, distance - 1);
        var t = elements[i].gameObject.transform;
        t.localPosition = new Vector3(i < position ? -x : x, 0, t.localPosition.z);
        t.localScale = Vector3.one * scale;
        foreach (var maxDistance in disableDistantElements) elements[i].gameObject.SetActive(x <= maxDistance);
      }
    }
  }

  /// <summary>A carousel of plain game objects.</summary>
  public class Carousel : Carousel<CarouselGameObject> { }
}
