/*
 * When onRevive is called, invokes the code events configured in the inspector's onRevived array.
 */
using Assets.modules.code_events;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.events
{
  public class EventOnCarRevive : MonoBehaviour, IOnCarRevive
  {
    [SerializeField, NotNull]
    [AdvancedInspector.CreateDerived]
    private CodeEvent[] onRevived;

    public void onRevive() => onRevived.invoke();
  }
}
