// Replacement of the library's DynamicVerticalLayout: a vertical, scrolled list of UI elements laid out in rows. Each
// element has a height and a width (a share of the list's width); elements fill a row left to right, and the next
// one that does not fit starts a new row, as high as its highest element. Only the elements with a view that show
// in the mask are made (createItem), and a view is disposed once it scrolls out of sight.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.TLPLib.Components.ui {
  public class DynamicVerticalLayout : MonoBehaviour {
    [SerializeField] ScrollRect _scrollRect;
    [SerializeField] RectTransform _container, _maskRect;

    public ScrollRect scrollRect => _scrollRect;
    /// <summary>The visible part of the list.</summary>
    public RectTransform maskRect => _maskRect;

    /// <summary>The shown view of a list element: the rectangle the layout places.</summary>
    public interface IElementView : IDisposable {
      RectTransform rectTransform { get; }
    }

    /// <summary>An element of the list: its size, and its view when it has one.</summary>
    public interface IElementData {
      float height { get; }
      Percentage width { get; }
      Option<IElementWithViewData> asElementWithView { get; }
    }

    /// <summary>An element that shows a view, made under the list when it comes into sight.</summary>
    public interface IElementWithViewData : IElementData, IDisposable {
      IElementView createItem(Transform parent);
      void IDisposable.Dispose() { }
    }

    /// <summary>An element that only takes room.</summary>
    public sealed class EmptyElement : IElementData {
      public float height { get; }
      public Percentage width { get; }
      public Option<IElementWithViewData> asElementWithView => Option<IElementWithViewData>.None;

      public EmptyElement(float height, Percentage width) {
        this.height = height;
        this.width = width;
      }
    }

    public class Init : IDisposable {
      sealed class Placed {
        public IElementData data;
        public Rect rect;
        public Option<IElementView> view;
        public Option<RectTransform> wrapper;
      }

      readonly DynamicVerticalLayout backing;
      readonly bool wrapElementWithCanvasGroup;
      readonly List<Placed> placed = new List<Placed>();
      readonly Concurrent.Coroutine updates;

      public Init(DynamicVerticalLayout backing, IEnumerable<IElementData> elements, bool wrapElementWithCanvasGroup = true) {
        this.backing = backing;
        this.wrapElementWithCanvasGroup = wrapElementWithCanvasGroup;
        var width = backing._container.rect.width;
        float x = 0, y = 0, rowHeight = 0;
        foreach (var element in elements) {
          var w = Mathf.Min(1, element.width.value) * width;
          if (x > 0 && x + w > width + 0.01f) {
            y += rowHeight;
            x = 0;
            rowHeight = 0;
          }
          placed.Add(new Placed { data = element, rect = new Rect(x, y, w, element.height) });
          x += w;
          rowHeight = Mathf.Max(rowHeight, element.height);
        }
        backing._container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y + rowHeight);
        updateVisible();
        updates = Concurrent.ASync.EveryFrame(() => {
          if (!backing) return false;
          updateVisible();
          return true;
        });
      }

      /// <summary>The range of the list's height (down from its top) that shows in the mask.</summary>
      Vector2 visibleRange() {
        var corners = new Vector3[4];
        backing._maskRect.GetWorldCorners(corners);
        var top = backing._container.InverseTransformPoint(corners[1]).y;
        var bottom = backing._container.InverseTransformPoint(corners[0]).y;
        var containerTop = backing._container.rect.yMax;
        return new Vector2(containerTop - top, containerTop - bottom);
      }

      void updateVisible() {
        var range = visibleRange();
        foreach (var p in placed) {
          var visible = p.rect.yMax > range.x && p.rect.yMin < range.y;
          if (visible && p.view.isNone) show(p);
          else if (!visible) hide(p);
        }
      }

      void show(Placed p) {
        foreach (var withView in p.data.asElementWithView) {
          var parent = backing._container;
          if (wrapElementWithCanvasGroup) {
            var wrapper = new GameObject("element", typeof(RectTransform)).GetComponent<RectTransform>();
            wrapper.SetParent(backing._container, false);
            p.wrapper = F.some(wrapper);
            parent = wrapper;
          }
          var view = withView.createItem(parent);
          var rt = view.rectTransform;
          rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
          rt.pivot = new Vector2(0.5f, 0.5f);
          rt.sizeDelta = new Vector2(p.rect.width, p.rect.height);
          var topLeft = new Vector2(backing._container.rect.xMin, backing._container.rect.yMax);
          var center = new Vector2(p.rect.x + p.rect.width / 2, -(p.rect.y + p.rect.height / 2));
          rt.localPosition = topLeft + center;
          p.view = F.some(view);
        }
      }

      void hide(Placed p) {
        foreach (var view in p.view) view.Dispose();
        p.view = Option<IElementView>.None;
        foreach (var wrapper in p.wrapper) if (wrapper) Destroy(wrapper.gameObject);
        p.wrapper = Option<RectTransform>.None;
      }

      /// <summary>None when the element is not in the list; else its view while it shows.</summary>
      public Option<Option<IElementView>> get(IElementData element) {
        foreach (var p in placed) if (ReferenceEquals(p.data, element)) return F.some(p.view);
        return Option<Option<IElementView>>.None;
      }

      public void Dispose() {
        updates.stop();
        foreach (var p in placed) hide(p);
        placed.Clear();
      }
    }
  }
}
