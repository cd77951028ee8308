// Stand-in for UnityEngine.EventSystems.ExecuteEvents: sends an event to the handlers on one game object.
using System.Linq;

namespace UnityEngine.EventSystems {
  public static class ExecuteEvents {
    public delegate void EventFunction<T>(T handler, PointerEventData eventData);

    public static readonly EventFunction<IScrollHandler> scrollHandler = (handler, eventData) => handler.OnScroll(eventData);

    /// <summary>Calls the function on the object's active scripts that handle the event; whether there was one.</summary>
    public static bool Execute<T>(GameObject target, PointerEventData eventData, EventFunction<T> functor) where T : class {
      var handlers = target.GetComponents<Component>()
        .Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToArray();
      foreach (var handler in handlers) functor(handler, eventData);
      return handlers.Length > 0;
    }
  }
}
