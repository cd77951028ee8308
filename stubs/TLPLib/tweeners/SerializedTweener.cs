// Replacement of the library's fun_tween SerializedTweener: a tween of one value of a target, set up in the editor
// (start, end, ease, duration and how the values apply), the base of the game's own tweener scripts.
using System;
using com.beltelor.TLPLib.Tween.fun_tween.serialization.eases;
using UnityEngine;

namespace com.beltelor.TLPLib.Tween.fun_tween.serialization.tweeners {
  public abstract class SerializedTweener<A, T> : SerializedTweenTimelineElement {
    public enum Mode {
      /// <summary>The values are set on the target.</summary>
      Absolute,
      /// <summary>The changes between the values are added to the target as the tween plays.</summary>
      Relative,
      /// <summary>The values are added to the target's value when the timeline is made, and set.</summary>
      RelativeToStart
    }

    [SerializeField] T _target;
    [SerializeField] A _start, _end;
    [SerializeField] Mode _mode;
    [SerializeField] SerializedEase _ease = new SerializedEase(SimpleSerializedEase.Linear);
    [SerializeField] float _duration = 1;

    readonly TweenLerp<A> lerp;
    readonly SerializedTweenerOps.Add<A> add;
    readonly SerializedTweenerOps.Extract<A, T> extract;
    readonly TweenMutator<A, T> mutator;

    /// <param name="version">the version of the script's serialized form (for the editor's upgrades)</param>
    protected SerializedTweener(
      TweenLerp<A> lerp, SerializedTweenerOps.Add<A> add, SerializedTweenerOps.Extract<A, T> extract,
      TweenMutator<A, T> mutator, int version
    ) {
      this.lerp = lerp;
      this.add = add;
      this.extract = extract;
      this.mutator = mutator;
    }

    public override TweenTimelineElement toTimelineElement() {
      A start = _start, end = _end;
      if (_mode == Mode.RelativeToStart) {
        var current = extract(_target);
        start = add(current, start);
        end = add(current, end);
      }
      return Tweener.a(TweenOps.tween(lerp, start, end, _mode == Mode.Relative, _ease.ease, _duration), _target, mutator);
    }
  }
}
