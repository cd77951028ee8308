using System.Threading;
using Assets.Code.Performance;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests.DevTools {
  public class PerformanceOverlayTests : EngineTest {
    /// <summary>A script whose physics step takes 3 ms of real time.</summary>
    class SlowPhysics : MonoBehaviour {
      void FixedUpdate() => Thread.Sleep(3);
    }

    // Job 60: the overlay draws a bar as tall as the last frame's physics step: red and solid when it is slow
    [Fact]
    public void overlayShowsHowLongEachFramesPhysicsTook() {
      new GameObject("performance").AddComponent<PerformanceTest>();
      var slow = new GameObject("slow").AddComponent<SlowPhysics>();
      // Two frames are needed so a drawn frame reports a finished physics step. The 3 ms sleep
      // must give a bar at least 300 tall.
      frames(2);
      var box = Assert.Single(DrawnGUI.boxes);
      Assert.Equal((10f, 10f, 10f), (box.position.x, box.position.y, box.position.width));
      Assert.True(box.position.height >= 300, box.ToString());
      near(Color.red, box.color);
      // GUI.color must be set back to white after the box is drawn.
      Assert.Equal(Color.white, GUI.color);

      slow.enabled = false;
      frames(1);
      box = Assert.Single(DrawnGUI.boxes);
      Assert.True(box.position.height < 100, box.ToString());
      // A fast step draws a green bar.
      Assert.Equal((0f, 1f), (box.color.r, box.color.g));
    }
  }
}
