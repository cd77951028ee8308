using Assets.modules.code_events.Events;
using Code.Blocks;
using com.beltelor.TLPLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
  /// <summary>
  /// Turns the block it is on into another block (water meeting lava becomes stone, ...): the block grid replaces
  /// the block with <see cref="swapTo"/> when the event runs.
  /// </summary>
  [AddComponentMenu("")]
  public class SwapBlocksCodeEvent : CodeEvent {
    static readonly Subject<SwapBlocksCodeEvent> _onEvent = new Subject<SwapBlocksCodeEvent>();
    public static IObservable<SwapBlocksCodeEvent> onEvent_ => _onEvent;

    [SerializeField, NotNull] Block _swapTo;
    public Block swapTo => _swapTo;

    public override void onEvent() => _onEvent.push(this);
  }
}
