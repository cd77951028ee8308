/*
 * MemoryCard is a card component that fires one of two inspector-configured event lists on a match
 * or mismatch. It also exposes a TwoStateToggleable for flipping the card and a transform to spawn
 * content into. MemoryCardPair groups two cards as one serializable inspector entry.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using static Assets.modules.code_events.Events.CodeEventExts;

namespace Assets.Code.MiniGames {
  public sealed class MemoryCard: MonoBehaviour {
    [SerializeField, NotNull, Help(HelpType.Info, "Emitted when this card is matched with other card of same type."), CreateDerived] CodeEvent[]
      _onMatch = CodeEvent.empty;
    [SerializeField, NotNull, Help(HelpType.Info, "Emitted when this card is mismatched with a card of other type."), CreateDerived] CodeEvent[]
      _onMismatch = CodeEvent.empty;

    public void onMatch() => _onMatch.invoke();
    public void onMismatch() => _onMismatch.invoke();

    [SerializeField, NotNull] TwoStateToggleable _toggleable;
    /// <summary>
    /// FormerlySerializedAs keeps values already saved under the old field name, so renaming the
    /// field does not clear existing references.
    /// </summary>
    [SerializeField, NotNull, FormerlySerializedAs("_carTransform")] Transform _spawnCarInto;

    public TwoStateToggleable toggleable => _toggleable;
    public Transform spawnCarInto => _spawnCarInto;
  }

  [Serializable]
  public sealed class MemoryCardPair {
    [SerializeField, NotNull] MemoryCard _firstPart;
    [SerializeField, NotNull] MemoryCard _secondPart;

    public MemoryCard firstPart => _firstPart;
    public MemoryCard secondPart => _secondPart;

    /// <summary>
    /// Declaring the two-argument constructor removes the implicit parameterless one, so it is
    /// written out to keep the class creatable without arguments.
    /// </summary>
    public MemoryCardPair() {}

    public MemoryCardPair(MemoryCard firstPart, MemoryCard secondPart) {
      _firstPart = firstPart;
      _secondPart = secondPart;
    }
  }
}
