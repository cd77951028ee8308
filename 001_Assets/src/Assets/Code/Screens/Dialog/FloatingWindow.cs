/*
 * Wraps a pooled dialog binding as a sized window: the constructor borrows a binding and sizes it,
 * create also fills in its text, and Dispose hands the binding back to the pool.
 */
using com.beltelor.TLPLib.Pools;
using UnityEngine;

namespace Assets.Code.Screens.Dialog {
  public class FloatingWindow : System.IDisposable {
    public GameObject gameObject {
      get {
        return this.binding.gameObject;
      }
    }

    private readonly GameObjectPool<DialogBinding> pool;
    protected readonly DialogBinding binding;
    public static readonly Vector2 DEFAULT_SIZE = new Vector2(600f, 350f);

    protected FloatingWindow(GameObjectPool<DialogBinding> pool, UnityEngine.Vector2 size) {
      // A zero size, which create passes when no size is given, becomes the 600 by 350 default.
      if (size == Vector2.zero)
        size = FloatingWindow.DEFAULT_SIZE;
      this.pool = pool;
      this.binding = pool.borrow();
      this.setSize(size);
    }

    public void setSize(Vector2 size) {
      RectTransform component = this.gameObject.GetComponent<RectTransform>();
      component.sizeDelta = size;
      component.anchoredPosition = Vector3.zero;
    }

    public static FloatingWindow create(string text, GameObjectPool<DialogBinding> pool, UnityEngine.Vector2 size = default(Vector2)) {
      FloatingWindow floatingWindow = new FloatingWindow(pool, size);
      floatingWindow.binding.setupForFloatingWindow(text);
      return floatingWindow;
    }

    /// <summary>
    /// After this the binding belongs to the pool again and may be reused by another window.
    /// </summary>
    public void Dispose() {
      this.pool.release(this.binding);
    }
  }
}
