// Stand-in for the Spine runtime's animation state: tracks playing animations, advanced by time.
using System;
using UnityEngine;

namespace Spine {
  public class AnimationStateData {
    public SkeletonData SkeletonData { get; }
    public AnimationStateData(SkeletonData skeletonData) {
      SkeletonData = skeletonData ?? throw new ArgumentNullException(nameof(skeletonData));
    }
  }

  public class AnimationState {
    readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();

    public AnimationState(AnimationStateData data) {
      Data = data ?? throw new ArgumentNullException(nameof(data));
    }

    public AnimationStateData Data { get; }

    public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
      var animation = Data.SkeletonData.FindAnimation(animationName);
      if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
      return SetAnimation(trackIndex, animation, loop);
    }

    /// <summary>Plays the animation on the track from its start, replacing what the track played.</summary>
    public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop) {
      while (tracks.Count <= trackIndex) tracks.Add(null);
      return tracks.Items[trackIndex] = new TrackEntry(animation, loop);
    }

    public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;

    public void ClearTrack(int trackIndex) {
      if (trackIndex < tracks.Count) tracks.Items[trackIndex] = null;
    }

    /// <summary>Advances every track by delta times its time scale, and at least by unscaledDelta times its
    /// timeScaleMinimum.</summary>
    public void Update(float delta, float unscaledDelta) {
      foreach (var entry in tracks)
        if (entry != null) entry.TrackTime += Mathf.Max(delta * entry.TimeScale, unscaledDelta * entry.timeScaleMinimum);
    }

    /// <summary>Poses the skeleton at the tracks' animation times. The stand-in's animations carry no timelines,
    /// so no bone or slot changes; returns whether any track has an animation to apply.</summary>
    public bool Apply(Skeleton skeleton) {
      if (skeleton == null) throw new ArgumentNullException(nameof(skeleton));
      foreach (var entry in tracks) if (entry != null) return true;
      return false;
    }
  }

  /// <summary>An animation playing on a track.</summary>
  public class TrackEntry {
    public Animation Animation { get; }
    public bool Loop { get; }
    public float TrackTime { get; set; }
    public float TimeScale { get; set; } = 1;
    /// <summary>The least speed the track plays at, as a multiple of unscaled time, whatever the time scale.</summary>
    public float timeScaleMinimum;

    public TrackEntry(Animation animation, bool loop) {
      Animation = animation;
      Loop = loop;
    }

    /// <summary>Whether the track has played the animation to its end at least once.</summary>
    public bool IsComplete => TrackTime >= Animation.Duration;
  }
}
