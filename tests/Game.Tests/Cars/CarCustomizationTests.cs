/*
 * Checks how car colour data paints a car part, how palettes list their colours, and how a part's
 * sorting orders are remapped for UI. Each test gets two shaders, an atlas texture and material,
 * and a factory holding the two shaders. carBody builds a part with a painted and a striped sprite
 * and a spine driver. Colour data is applied with applyTo and the factory, and the tests read a
 * material's shader and named colours by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Cars.Customizable;
using com.beltelor.TLPLib.Functional;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

namespace Game.Tests.Cars {
  /// <summary>Job 33: a part's colour paints its sprite fragments and spine slots with the factory's materials.</summary>
  public class CarCustomizationTests : EngineTest {
    /// <summary>
    /// The asserts compare these shaders by identity with Assert.Same, so their names only label
    /// them.
    /// </summary>
    readonly Shader spriteShader = new Shader { name = "TwoColorSprite" }, spineShader = new Shader { name = "TwoColorSpine" };
    readonly Texture2D atlasTexture = new Texture2D(4, 4);
    readonly Material atlasMaterial;
    readonly CarMaterialFactory factory;

    public CarCustomizationTests() {
      // The atlas page's material, which the spine driver draws with until a colour override maps
      // it to another.
      atlasMaterial = new Material(spineShader) { mainTexture = atlasTexture };
      factory = ScriptableObject.CreateInstance<CarMaterialFactory>();
      set(factory, "spriteShader", spriteShader);
      set(factory, "spineShader", spineShader);
    }

    /// <summary>
    /// A colour pair: paintedWith checks overlay against a material's _Color and multiply against
    /// _Color2.
    /// </summary>
    static MaterialColorData paint(Color overlay, Color multiply) {
      var data = new MaterialColorData();
      set(data, "_overlay", overlay);
      set(data, "_multiply", multiply);
      return data;
    }

    /// <summary>
    /// _Color reads the main colour. Any other name is looked up in the material's list of named
    /// colours, and Single throws unless exactly one entry has that name.
    /// </summary>
    static Color colour(Material m, string property) =>
      property == "_Color" ? m.color : get<System.Collections.IList>(m, "_namedColors").Cast<object>()
        .Where(c => get<string>(c, "name") == property).Select(c => get<Color>(c, "color")).Single();

    static void paintedWith(MaterialColorData paint, Shader shader, Material m) {
      Assert.Same(shader, get<Shader>(m, "_shader"));
      near(paint.overlay, colour(m, "_Color"));
      near(paint.multiply, colour(m, "_Color2"));
    }

    static A colourData<A>(params (string, object)[] fields) where A : ColorData {
      var data = ScriptableObject.CreateInstance<A>();
      foreach (var (field, value) in fields) set(data, field, value);
      return data;
    }

    /// <summary>A car body with a painted and a striped sprite, and a spine driver whose "paint", "stripe" and
    /// "face" slots are drawn from one atlas page.</summary>
    (CarPartSpritesBase part, SpriteRenderer primary, SpriteRenderer secondary, SkeletonRenderer spine) carBody() {
      var part = inactive("body");
      SpriteRenderer sprite(string name) {
        var go = new GameObject(name);
        go.transform.SetParent(part.transform);
        return go.AddComponent<SpriteRenderer>();
      }
      var (primary, secondary) = (sprite("paint"), sprite("stripes"));

      // One atlas page backed by atlasMaterial holds every slot's region, so all three slots draw
      // with that one material.
      var page = new AtlasPage { rendererObject = atlasMaterial };
      var data = new SkeletonData();
      data.skins.Add(data.defaultSkin = new Skin("default"));
      var slots = new[] { "paint", "stripe", "face" };
      for (var i = 0; i < slots.Length; i++) {
        data.slots.Add(new SlotData(i, slots[i], slots[i]));
        // Slot i gets a region attachment of the same name in the default skin, pointing at a
        // region on the shared page.
        data.defaultSkin.SetAttachment(i, slots[i], new RegionAttachment(slots[i]) { RendererObject = new AtlasRegion { page = page } });
      }
      var atlas = ScriptableObject.CreateInstance<AtlasAsset>();
      atlas.Initialize(new Atlas(new List<AtlasPage> { page }, new List<AtlasRegion>()));
      var dataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
      dataAsset.atlasAssets = new[] { atlas };
      dataAsset.Initialize(data);

      var driver = new GameObject("driver");
      driver.transform.SetParent(part.transform);
      var spine = add<SkeletonRenderer>(driver, ("skeletonDataAsset", dataAsset));
      // paint is the only primary slot and stripe the only secondary one; face is in neither list.
      var fragments = add<ColorableFragmentsSpine>(driver, ("skeletonRenderer", spine),
        ("primaryColorFragments", new[] { new ColorableFragmentsSpine.SpineFragment { targetSlot = "paint" } }),
        ("secondaryColorFragments", new[] { new ColorableFragmentsSpine.SpineFragment { targetSlot = "stripe" } }));
      // The part holds the primary and secondary sprites and the spine fragments it paints.
      var sprites = add<CarPartSpritesBase>(part, ("_primaryColorFragments", new[] { primary }),
        ("_secondaryColorFragments", new[] { secondary }), ("_spineFragments", new[] { fragments }));
      part.SetActive(true);
      // One frame lets the activated components start before any colour is applied.
      frames(1);
      return (sprites, primary, secondary, spine);
    }

    [Fact]
    public void doubleColourPaintsPrimaryAndSecondaryFragmentsAndSpineSlots() {
      var (part, primary, secondary, spine) = carBody();
      // red puts Color.red on the paint slot's colour and its multiply of (1, .5, .5) on the
      // slot's normal; stripe puts white and blue on the stripe slot the same way.
      var red = paint(Color.red, new Color(1, .5f, .5f, 1));
      var stripe = paint(Color.white, Color.blue);
      colourData<DoubleColorData>(("_primaryColor", red), ("_secondaryColor", stripe)).applyTo(part, factory);

      paintedWith(red, spriteShader, primary.material);
      paintedWith(stripe, spriteShader, secondary.material);

      frames(1); // spine fragments are painted on the next frame
      Slot slot(string name) => spine.skeleton.FindSlot(name);
      near(Color.red, new Color(slot("paint").R, slot("paint").G, slot("paint").B, slot("paint").A));
      near(new Vector3(1, .5f, .5f), slot("paint").normal);
      near(Color.white, new Color(slot("stripe").R, slot("stripe").G, slot("stripe").B, slot("stripe").A));
      near(new Vector3(0, 0, 1), slot("stripe").normal);
      // face, in neither fragment list, is expected to have colour clear and normal (1, 1, 1).
      near(Color.clear, new Color(slot("face").R, slot("face").G, slot("face").B, slot("face").A));
      near(new Vector3(1, 1, 1), slot("face").normal);

      // The mesh draws with a single material that replaces the atlas material through the
      // override map. It keeps the spine shader and the atlas texture, and is a different object
      // from the factory's spineMaterial.
      var drawnWith = spine.GetComponent<MeshRenderer>().sharedMaterials.Single();
      Assert.Same(drawnWith, spine.CustomMaterialOverride[atlasMaterial]);
      Assert.Same(spineShader, get<Shader>(drawnWith, "_shader"));
      Assert.Same(atlasTexture, drawnWith.mainTexture);
      Assert.NotSame(factory.spineMaterial, drawnWith);
    }

    [Fact]
    public void aColourIsOneSharedMaterialAndSingleColoursPaintBothFragmentKinds() {
      var (part, primary, secondary, _) = carBody();
      var (other, otherPrimary, _, _) = carBody();
      var green = paint(Color.green, Color.white);
      colourData<SingleColorData>(("_color", green)).applyTo(part, factory);
      colourData<SingleColorData>(("_color", green)).applyTo(other, factory);

      paintedWith(green, spriteShader, primary.material);
      // Single colour data paints primary and secondary with one material, and a second part given
      // the same green data reuses that material.
      Assert.Same(primary.material, secondary.material);
      Assert.Same(primary.material, otherPrimary.material);

      // A new MaterialColorData with equal colours gives a different material, while two
      // SingleColorData wrapping the same green above shared one. The tests thus expect sharing to
      // follow the paint object, not its colour values.
      colourData<SingleColorData>(("_color", paint(Color.green, Color.white))).applyTo(other, factory);
      Assert.NotSame(primary.material, otherPrimary.material);
    }

    [Fact]
    public void palettesListTheirColoursAndAnEmptyPaletteIsAnError() {
      var colours = new[] { colourData<SingleColorData>(), colourData<SingleColorData>() };
      var palette = ScriptableObject.CreateInstance<SingleColorPalette>();
      set(palette, "_colors", colours);
      // The palette gives back the very array it was given.
      Assert.Equal(colours, palette.colors.a);

      var doubles = ScriptableObject.CreateInstance<DoubleColorPalette>();
      // A palette whose colours were never set throws InvalidOperationException when colors is
      // read.
      Assert.Throws<System.InvalidOperationException>(() => doubles.colors);
    }

    [Fact]
    public void uiSortingOrdersStartAtTheBaseAndKeepTheirSpacing() {
      var (part, primary, secondary, spine) = carBody();
      var renderers = new Renderer[] { primary, secondary, spine.GetComponent<MeshRenderer>() };
      // Orders 5, -2 and 7 are set. The secondary sprite is then deactivated, yet the expected
      // orders below still remap it.
      for (var i = 0; i < 3; i++) renderers[i].sortingOrder = new[] { 5, -2, 7 }[i];
      secondary.gameObject.SetActive(false);

      // Orders shift so the lowest, -2, lands on the base: with base 100 that gives 107, 100 and
      // 109. The return of 110 is one past the highest new order, and layer 3 is set on every
      // renderer.
      Assert.Equal(110, part.remapSortingOrders(F.some(3), 100));
      Assert.Equal(new[] { 107, 100, 109 }, renderers.Select(r => r.sortingOrder));
      Assert.All(renderers, r => Assert.Equal(3, r.sortingLayerID));

      // With no layer given, the layer set before stays at 3; base 50 gives 57, 50 and 59, and the
      // call returns 60.
      Assert.Equal(60, part.remapSortingOrders(F.none<int>(), 50));
      Assert.Equal(new[] { 57, 50, 59 }, renderers.Select(r => r.sortingOrder));
      Assert.All(renderers, r => Assert.Equal(3, r.sortingLayerID));
      // A part with no renderers returns 0 rather than its base of 10.
      Assert.Equal(0, inactive("empty").AddComponent<CarPartSpritesBase>().remapSortingOrders(F.some(1), 10));
    }
  }
}
