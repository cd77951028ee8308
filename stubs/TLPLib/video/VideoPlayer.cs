// Replacement of the library's Android VideoPlayer binding: plays a full-screen video from the app's streaming assets;
// a click on it opens the given address. Nothing is shown here: each play is kept in `played` and its start reported
// at once; it is watched when finish() is called (by a test or the host), which reports it to the watched callback.
using System;
using System.Collections.Generic;

namespace com.beltelor.TLPLib.Android.Bindings.android.video {
  public class VideoPlayer {
    public static readonly List<VideoPlayer> played = new List<VideoPlayer>();

    readonly Action onStart, onWatched;
    public string fileName { get; private set; }
    public string clickUrl { get; private set; }
    public bool watched { get; private set; }

    VideoPlayer(Action onStart, Action onWatched) {
      this.onStart = onStart;
      this.onWatched = onWatched;
    }

    public static VideoPlayer create(Action onStart, Action onWatched) => new VideoPlayer(onStart, onWatched);

    public void playFromStreamingAssets(string fileName, string clickUrl) {
      this.fileName = fileName;
      this.clickUrl = clickUrl;
      played.Add(this);
      onStart();
    }

    public void finish() {
      if (watched || fileName == null) return;
      watched = true;
      onWatched();
    }
  }
}
