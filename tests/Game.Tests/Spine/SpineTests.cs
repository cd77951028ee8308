/*
 * Tests the game's Spine helper components against a skeleton built in code. The skeleton has a
 * body slot filled by the default skin, a hat slot filled only by the red and blue skins, and
 * "idle" and "run" animations. Components are added to inactive objects with their fields set by
 * name, then activated, and skins, slot colours, time scales and meshes are read back. Expected
 * track times are frames times the 0.02 s frame step times the time scale. The atlas tests build a
 * one-region atlas over a material with a 4 by 4 texture and check mesh colours, normals and which
 * material or texture copy is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Code.Spine;
using Assets.modules.code_events.Events;
using Assets.Textures.Props.Zombie_Race.miniScripts;
using Code.Extensions;
using com.beltelor.TLPLib.Data;
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Animation = Spine.Animation;

namespace Game.Tests.Spine {
  public class SpineTests : EngineTest {
    /// <summary>
    /// Built per test instance, so reference checks on the renderer's materials show which region
    /// drew each part.
    /// </summary>
    readonly Material bodyMaterial = material("body"), hatMaterial = material("hats");

    static Material material(string name) =>
      new Material(new GameObject().AddComponent<MeshRenderer>().sharedMaterial) { name = name };

    /// <summary>
    /// The material is reached through the region's atlas page. The renderer and
    /// attachmentUpdateMaterial both go through this chain.
    /// </summary>
    static RegionAttachment region(string name, Material material) =>
      new RegionAttachment(name) { RendererObject = new AtlasRegion { name = name, page = new AtlasPage { rendererObject = material } } };

    /// <summary>A body slot (in the default skin) and a hat slot that only the red and blue skins fill.</summary>
    SkeletonDataAsset zombie() {
      var data = new SkeletonData();
      data.slots.Add(new SlotData(0, "body", "body"));
      data.slots.Add(new SlotData(1, "hat", "hat"));
      data.skins.Add(data.defaultSkin = new Skin("default"));
      data.defaultSkin.SetAttachment(0, "body", region("body", bodyMaterial));
      foreach (var colour in new[] { "red", "blue" }) {
        var skin = new Skin(colour);
        skin.SetAttachment(1, "hat", region(colour + "-hat", hatMaterial));
        data.skins.Add(skin);
      }
      data.animations.Add(new Animation("idle", 1));
      data.animations.Add(new Animation("run", .5f));
      var asset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
      asset.Initialize(data);
      return asset;
    }

    SkeletonAnimation animated(GameObject go, string animation = "idle", float timeScale = 1) =>
      add<SkeletonAnimation>(go, ("skeletonDataAsset", zombie()), ("_animationName", animation), ("loop", true), ("timeScale", timeScale));

    static float trackTime(AnimationState state) => state.GetCurrent(0).TrackTime;
    static Color colour(Slot slot) => new Color(slot.R, slot.G, slot.B, slot.A);

    [Fact]
    public void codeEventPlaysTheNamedAnimationAndTheFramesAdvanceIt() {
      var go = inactive("zombie");
      var skeleton = animated(go, timeScale: 2);
      var ev = add<CodeEventSpineAnimationName>(go, ("spineAnimation", skeleton), ("animationName", "run"));
      go.SetActive(true);
      frames(5);
      ev.onEvent();
      Assert.Equal("run", skeleton.AnimationName);
      frames(10);
      // Ten frames at time scale 2 after the switch give a track time of 10 × 0.02 × 2 = 0.4 s.
      near(10 * .02f * 2, trackTime(skeleton.state));
    }

    [Fact]
    public void twoColourSlotGivesItsVerticesBothColours() {
      var go = inactive("car");
      var renderer = add<SkeletonRenderer>(go, ("skeletonDataAsset", zombie()));
      go.SetActive(true);
      // The red skin fills the hat, so the mesh has 8 vertices: 4 for the body, then 4 for the
      // hat. The body keeps white. The hat takes the first colour, and the second colour's RGB,
      // green (0, 1, 0), appears in its normals.
      Spine2ColorHelper.set2ColorsMode(renderer);
      renderer.skeleton.SetSkin("red");
      renderer.skeleton.FindSlot("hat").Set2Colors(new Color(1, 0, 0, .5f), Color.green);
      frames(1);

      var mesh = go.GetComponent<MeshFilter>().mesh;
      Assert.Equal(8, mesh.vertexCount);
      Assert.All(mesh.colors.Take(4), c => near(Color.white, c));
      Assert.All(mesh.colors.Skip(4), c => near(new Color(1, 0, 0, .5f), c));
      Assert.All(mesh.normals.Skip(4), n => near(new Vector3(0, 1, 0), n));
      // The body is drawn with the body material and the hat with the hats material, in slot
      // order.
      Assert.Equal(new[] { bodyMaterial, hatMaterial }, go.GetComponent<MeshRenderer>().sharedMaterials);
    }

    [Fact]
    public void slotColourScriptsColourTheirSlotsOnStart() {
      var go = inactive("zombie");
      var renderer = add<SkeletonRenderer>(go, ("skeletonDataAsset", zombie()));
      add<SpineSlotColor>(go, ("targetSlot", "body"), ("color", Color.red));
      // SpineMultipleSlotColor takes an array of slot names, while SpineSlotColor takes one name.
      add<SpineMultipleSlotColor>(go, ("targetSlot", new[] { "hat" }), ("color", Color.blue));
      go.SetActive(true);
      frames(1);
      near(Color.red, colour(renderer.skeleton.FindSlot("body")));
      near(Color.blue, colour(renderer.skeleton.FindSlot("hat")));
    }

    [Fact]
    public void randomSkinsComeFromTheListedOrNonDefaultSkinsAndDressTheSlots() {
      var seen = new HashSet<string>();
      // Twenty random draws must give both red and blue and never the default skin. Each draw must
      // dress the hat slot with that skin's own hat.
      for (var i = 0; i < 20; i++) {
        var go = inactive("zombie");
        var skeleton = animated(go);
        add<SpineRandomSkin>(go);
        go.SetActive(true);
        frames(1);
        var skin = skeleton.skeleton.Skin.name;
        seen.Add(skin);
        Assert.Equal(skin + "-hat", skeleton.skeleton.FindSlot("hat").Attachment.Name);
      }
      Assert.Equal(new[] { "blue", "red" }, seen.OrderBy(s => s));

      var eventGo = inactive("zombie");
      var animation = animated(eventGo);
      // Limits the event to the blue skin. Running it replaces the skeleton object and dresses it
      // in the blue hat.
      var ev = add<CodeEventSpineAnimationRandomSkin>(eventGo, ("spineAnimation", animation), ("skins", skinFields("blue")));
      eventGo.SetActive(true);
      var before = animation.skeleton;
      ev.onEvent();
      Assert.NotSame(before, animation.skeleton);
      Assert.Equal("blue-hat", animation.skeleton.FindSlot("hat").Attachment.Name);
    }

    static Array skinFields(params string[] names) {
      // SkinField is a non-public nested type, so the array and its elements are built through
      // reflection and each element gets its "name" set.
      var type = typeof(CodeEventSpineAnimationRandomSkin).GetNestedType("SkinField", BindingFlags.NonPublic);
      var fields = Array.CreateInstance(type, names.Length);
      for (var i = 0; i < names.Length; i++) {
        var field = Activator.CreateInstance(type);
        set(field, "name", names[i]);
        fields.SetValue(field, i);
      }
      return fields;
    }

    [Fact]
    public void randomTimeScaleIsDrawnInItsRangeOnEachEnable() {
      var go = inactive("zombie");
      var skeleton = animated(go);
      add<SpineRandomTimeScale>(go, ("random", new Vector2(2, 3)));
      var scales = new HashSet<float>();
      // Each enable draws a time scale between 2 and 3. Five draws must give more than one
      // distinct value.
      for (var i = 0; i < 5; i++) {
        go.SetActive(true);
        Assert.InRange(skeleton.timeScale, 2, 3);
        scales.Add(skeleton.timeScale);
        go.SetActive(false);
      }
      Assert.True(scales.Count > 1);
    }

    [Fact]
    public void timeScaleFollowsTheObjectsSpeedWithinItsRange() {
      var go = inactive("zombie");
      var skeleton = animated(go);
      add<SpineTimeScaleBasedOnTransformSpeed>(go,
        ("skeletonAnimation", skeleton), ("timeScaleExtremums", new FRange(.5f, 2)), ("timeScaleMultiplier", .5f));
      go.SetActive(true);
      void move(float perFrame) {
        go.transform.position += new Vector3(perFrame, 0, 0);
        frames(1);
      }
      move(5);
      near(1, skeleton.timeScale);
      // Time scale is speed times 0.5, kept within 0.5 to 2. A move of 0.03 per 0.02 s frame is
      // 1.5 units/s, giving 0.75. A move of 1 is 50 units/s, giving 25, which is held at 2. A move
      // of 0 is held at 0.5.
      move(.03f);
      near(.75f, skeleton.timeScale);
      move(1);
      near(2, skeleton.timeScale);
      move(0);
      near(.5f, skeleton.timeScale);
    }

    [Fact]
    public void changeAnimationOnEnableSetsOneOfItsNamesNextFrameOnItsOwnSkeleton() {
      var go = inactive("zombie");
      var skeleton = animated(go);
      add<SpineChangeAnimationOnEnable>(go, ("animationNames", new[] { "run" }));
      go.SetActive(true);
      // Right after enabling, the animation is still "idle". The change to "run" lands one frame
      // later.
      Assert.Equal("idle", skeleton.AnimationName);
      frames(1);
      Assert.Equal("run", skeleton.AnimationName);
    }

    [Fact]
    public void secondTrackPlaysItsOwnStateAtItsOwnTimeScale() {
      var go = inactive("spineboy");
      var skeleton = animated(go);
      var second = add<SpineAnimationSecondTrack>(go, ("animation", skeleton), ("animationName", "run"), ("timeScale", .5f));
      go.SetActive(true);
      frames(10);
      // Reads the component's private state. Its "run" track at scale 0.5 reaches 0.1 s in ten
      // frames, while the main skeleton stays on "idle" at 0.2 s.
      var state = get<AnimationState>(second, "state");
      Assert.Equal("run", state.GetCurrent(0).Animation.Name);
      near(10 * .02f * .5f, trackTime(state));
      Assert.Equal("idle", skeleton.AnimationName);
      near(10 * .02f, trackTime(skeleton.state));
    }
  
    static AtlasAsset atlas(Material page, AtlasRegion region) {
      var asset = ScriptableObject.CreateInstance<AtlasAsset>();
      var atlasPage = new AtlasPage { rendererObject = page };
      region.page = atlasPage;
      asset.Initialize(new Atlas(new List<AtlasPage> { atlasPage }, new List<AtlasRegion> { region }));
      return asset;
    }

    /// <summary>The top right quarter of a page.</summary>
    static AtlasRegion star() => new AtlasRegion { name = "star", u = .5f, u2 = 1, v = 1, v2 = .5f, width = 2, height = 2 };

    [Fact]
    public void atlasRendererDrawsItsRegionInBothColoursAndWithThePrototypesMaterial() {
      var page = material("atlas");
      page.mainTexture = new Texture2D(4, 4);
      var go = inactive("star");
      var renderer = add<SpineAtlasRenderer>(go,
        ("atlasAsset", atlas(page, star())), ("atlasRegion", "star"), ("color1", Color.red), ("color2", Color.blue));
      go.SetActive(true);
      var mesh = go.GetComponent<MeshFilter>().mesh;
      // The region becomes a single 4-vertex quad, coloured with the first colour and with the
      // second colour, blue (0, 0, 1), in its normals. The page material is drawn as it is.
      Assert.Equal(4, mesh.vertexCount);
      Assert.All(mesh.colors, c => near(Color.red, c));
      Assert.All(mesh.normals, n => near(new Vector3(0, 0, 1), n));
      Assert.Same(page, go.GetComponent<MeshRenderer>().sharedMaterial);

      var prototype = material("prototype");
      prototype.color = Color.green;
      // A prototype gives a new material with the prototype's colour and the page's texture.
      // Changing the colours afterwards keeps that material and only recolours the mesh.
      renderer.setMaterialPrototype(prototype);
      var drawn = go.GetComponent<MeshRenderer>().sharedMaterial;
      near(Color.green, drawn.color);
      Assert.Same(page.mainTexture, drawn.mainTexture);
      renderer.set2Colors(Color.white, Color.black);
      Assert.Same(drawn, go.GetComponent<MeshRenderer>().sharedMaterial);
      Assert.All(go.GetComponent<MeshFilter>().mesh.colors, c => near(Color.white, c));
    }

    [Fact]
    public void atlasTestMakesItsRegionOpaqueInACopyOfThePage() {
      var page = material("atlas");
      var texture = new Texture2D(4, 4);
      page.mainTexture = texture;
      var go = inactive("atlas test");
      add<SpineAtlasTest>(go, ("atlasAsset", atlas(page, star())), ("atlasRegion", "star"));
      go.SetActive(true);
      var copy = (Texture2D) page.mainTexture;
      Assert.NotSame(texture, copy);
      var pixels = copy.GetPixels32();
      for (var i = 0; i < pixels.Length; i++)
        Assert.Equal(i % 4 >= 2 && i / 4 >= 2 ? 255 : 0, pixels[i].a);
      Assert.All(texture.GetPixels32(), p => Assert.Equal(0, p.a));
    }

    [Fact]
    public void attachmentMaterialSwapsToOnePrototypeCopyWithTheOriginalTexture() {
      var page = material("atlas");
      page.mainTexture = new Texture2D(2, 2);
      var prototype = material("prototype");
      prototype.color = Color.green;
      var attachment = region("hat", page);
      Material drawnWith() => (Material) ((AtlasRegion) attachment.RendererObject).page.rendererObject;

      // The first call points the page at a copy of the prototype that is green and keeps the
      // original texture. A second call with the same prototype keeps that same copy.
      SpineAttachmentMaterial.attachmentUpdateMaterial(attachment, prototype);
      var converted = drawnWith();
      Assert.NotSame(prototype, converted);
      near(Color.green, converted.color);
      Assert.Same(page.mainTexture, converted.mainTexture);
      SpineAttachmentMaterial.attachmentUpdateMaterial(attachment, prototype);
      Assert.Same(converted, drawnWith());
    }
}
}
