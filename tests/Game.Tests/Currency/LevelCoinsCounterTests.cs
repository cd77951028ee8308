/*
 * Binds LevelCoinsCounterView to a subject of coin counts through its Init, then checks the text,
 * the coin icon's scale pop and what disposing does.
 */
using Assets.Code.Currency;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Currency {
  /// <summary>Jobs 20 and 26: the level's coin counter shows the coins collected and pops its coin at each one.</summary>
  public class LevelCoinsCounterTests : EngineTest {
    [Fact]
    public void eachCoinShowsTheCountAndPopsTheIconFromItsSizeDisposingRemovesTheCounter() {
      var go = inactive("counter");
      var text = new GameObject("count").AddComponent<Text>();
      var image = new GameObject("coin").AddComponent<Image>();
      add<LevelCoinsCounterView>(go, ("_count", text), ("_image", image));
      go.SetActive(true);
      var coins = new Subject<uint>();
      var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);

      var init = new LevelCoinsCounterView.Init(go.GetComponent<LevelCoinsCounterView>(), coins, sprite);
      Assert.Same(sprite, image.sprite);

      coins.push(1);
      Assert.Equal("1", text.text);
      seconds(0.04f);
      // 0.04 s into the pop the scale is about 1.032, reaching 1.2 by 0.14 s.
      near(1f + 0.2f * 0.16f, image.transform.localScale.x, 0.01f);
      seconds(0.1f);
      near(Vector3.one * 1.2f, image.transform.localScale);

      coins.push(2);
      Assert.Equal("2", text.text);
      // A new coin restarts the pop from scale 1 at once.
      near(Vector3.one, image.transform.localScale);
      seconds(0.12f);
      near(Vector3.one * 1.2f, image.transform.localScale);

      coins.push(3);
      init.Dispose();
      seconds(0.1f);
      // Disposing destroys the counter's object and resets the icon to scale 1; later counts no
      // longer reach the text, which keeps 3.
      Assert.True(go == null);
      near(Vector3.one, image.transform.localScale);
      coins.push(4);
      Assert.Equal("3", text.text);
    }
  }
}
