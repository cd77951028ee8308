/*
 * Tests sound playback by reading PlayedSounds.all, whose entries carry clip, loop, volume, source
 * and start time, and by searching for AudioSources that are playing a clip. Clips are made in
 * code at 1000 samples per second, and SoundInfo and ContinuousSoundInfo assets get their private
 * fields set by name. Triggers are fired by sending OnTriggerEnter2D with colliders on the body or
 * terrain layer. The tests change static audio settings and the position-to-volume function, and
 * Dispose puts them back.
 */
using System;
using System.Linq;
using Assets.Code.Sounds;
using Assets.modules.code_events.Events;
using Assets.modules.code_events_fkr.events;
using Assets.modules.code_events_fkr.Triggers;
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using com.beltelor.TLPLib.unity_serialization;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using AudioSettings = Assets.modules.module_sounds.AudioSettings;
using AudioType = Assets.modules.module_sounds.AudioType;

namespace Game.Tests.Sound {
  public class SoundTests : EngineTest {
    /// <summary>
    /// Colliders on the body layer stand for the car. A collider on the terrain layer checks that
    /// other objects are ignored.
    /// </summary>
    static readonly int body = (int) Layers.Body, terrain = (int) Layers.Terrain;
    /// <summary>
    /// Stores the default function so Dispose can restore it after a test replaces it.
    /// </summary>
    readonly Func<Vector3, float> defaultVolumeFromPosition = SoundEffectPlayer.volumeFromPosition;

    public override void Dispose() {
      AudioSettings.soundsEnabled.value = true;
      AudioSettings.musicEnabled.value = true;
      SoundEffectPlayer.volumeFromPosition = defaultVolumeFromPosition;
      base.Dispose();
    }

    /// <summary>
    /// Mono at 1000 Hz, so the sample count is seconds times 1000; for example 0.5 s gives 500
    /// samples.
    /// </summary>
    static AudioClip clip(string name, float seconds) => AudioClip.Create(name, (int) (seconds * 1000), 1, 1000, false);

    static SoundInfo sound(AudioClip clip, float volume = 1, AudioType type = AudioType.Sound) {
      var s = ScriptableObject.CreateInstance<SoundInfo>();
      set(s, "_clip", clip);
      set(s, "_volume", volume);
      set(s, "_type", type);
      return s;
    }

    static ContinuousSoundPlayer continuous(AudioClip clip, float volume = 1) {
      var info = ScriptableObject.CreateInstance<ContinuousSoundInfo>();
      set(info, "_clip", clip);
      set(info, "_volume", volume);
      var player = new GameObject("fire").AddComponent<ContinuousSoundPlayer>();
      player.init(info, false, false);
      return player;
    }

    /// <summary>
    /// SingleOrDefault gives null when no source is playing the clip, which the tests use to check
    /// that it stopped. It throws if two sources play it.
    /// </summary>
    static AudioSource playing(AudioClip clip) =>
      UnityEngine.Object.FindObjectsOfType<AudioSource>().SingleOrDefault(s => s.clip == clip && s.isPlaying);

    // Job 55: a sound code event run by a trigger
    [Fact]
    public void soundEventPlaysItsClipOnceWhileSoundIsOn() {
      var ding = clip("ding", 0.5f);
      var go = inactive("trigger");
      var playSound = add<CodeEventPlaySound>(go, ("sound", sound(ding, 0.8f)), ("volume", 0.5f));
      add<UnityEventOnTrigger>(go, ("onlyOnce", false), ("codeEvents", new CodeEvent[] { playSound }));
      go.SetActive(true);

      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      var played = Assert.Single(PlayedSounds.all);
      Assert.Equal((ding, false), (played.clip, played.loop));
      // The asset volume of 0.8 times the event volume of 0.5 gives 0.4.
      near(0.4f, played.volume);
      Assert.Equal(go.scene, played.source.gameObject.scene);
      seconds(0.6f);
      // 0.6 s is past the 0.5 s clip, and by then its source object has been destroyed (Unity's
      // null comparison).
      Assert.True(played.source == null);

      // With sounds off a second trigger adds no entry, even though onlyOnce is false.
      AudioSettings.soundsEnabled.value = false;
      go.SendMessage("OnTriggerEnter2D", collider("car", body));
      Assert.Single(PlayedSounds.all);
    }

    // Job 55: a continuous sound started and stopped by code events run by triggers
    [Fact]
    public void continuousSoundPlaysLoopedFromItsStartEventToItsStopEvent() {
      var crackle = clip("crackle", 0.3f);
      var fire = continuous(crackle, 0.8f);
      var volume = new UnityOptionFloat();
      set(volume, "_isSome", true);
      set(volume, "_value", 0.5f);
      GameObject startZone = inactive("start"), stopZone = inactive("stop");
      var start = add<CodeEventStartContinuousSound>(startZone, ("player", fire), ("volume", volume));
      add<UnityEventOnTrigger>(startZone, ("codeEvents", new CodeEvent[] { start }));
      var stop = add<CodeEventStopContinuousSound>(stopZone, ("player", fire));
      add<UnityEventOnTrigger>(stopZone, ("codeEvents", new CodeEvent[] { stop }));
      startZone.SetActive(true);
      stopZone.SetActive(true);

      startZone.SendMessage("OnTriggerEnter2D", collider("car", body));
      seconds(1);
      Assert.True(playing(crackle).loop);
      near(0.4f, playing(crackle).volume);
      stopZone.SendMessage("OnTriggerEnter2D", collider("car", body));
      frames(1);
      Assert.Null(playing(crackle));
    }

    // Job 55: sound on trigger, for the car body only, once
    [Fact]
    public void soundOnTriggerPlaysForTheCarBodyAtTheVolumeOfItsPosition() {
      var honk = clip("honk", 1);
      var go = inactive("horn");
      add<SoundEffectOnTrigger>(go, ("sound", sound(honk)), ("onlyOnce", true));
      go.SetActive(true);
      SoundEffectPlayer.volumeFromPosition = p => p.x / 10;

      // The terrain collider is ignored. Of the two car entries only one plays, because onlyOnce
      // is true. At x = 3 the replaced function gives 3 / 10 = 0.3.
      go.SendMessage("OnTriggerEnter2D", collider("rock", terrain));
      Assert.Empty(PlayedSounds.all);
      var car = collider("car", body);
      car.transform.position = new Vector3(3, 0, 0);
      go.SendMessage("OnTriggerEnter2D", car);
      go.SendMessage("OnTriggerEnter2D", car);
      near(0.3f, Assert.Single(PlayedSounds.all).volume);
    }

    // Job 4: chained background music
    [Fact]
    public void chainedBackgroundMusicMovesToTheNextClipWhenOneEnds() {
      AudioClip a = clip("a", 1), b = clip("b", 2);
      var chain = ScriptableObject.CreateInstance<ChainBackgroundAudio>();
      chain.chain = new[] { a, b };
      new GameObject("music").AddComponent<ChainBackgroundPlayer>().init(chain);

      // Clip a lasts 1 s and clip b 2 s, so starts fall at 0, 1, 3, 4 and 6. The start at 6 is
      // already recorded at 4.5 s because it was queued when b started at 4. At 4.5 s b is 0.5 s
      // in.
      seconds(4.5f);
      // each clip is queued on the free source as soon as the one before it starts
      Assert.Equal(new[] { a, b, a, b, a }, PlayedSounds.all.Select(p => p.clip));
      var starts = PlayedSounds.all.Select(p => (float) p.at).ToArray();
      for (var i = 0; i < starts.Length; i++) near(new[] { 0f, 1, 3, 4, 6 }[i], starts[i], 0.05f);
      near(0.5f, playing(b).time, 0.05f);
    }

    // Job 4: sound settings
    [Fact]
    public void soundSettingsAreKeptInPrefsOverARestart() {
      AudioSettings.soundsEnabled.value = false;
      AudioSettings.musicEnabled.value = false;
      EngineLoop.reset();
      // The default passed is true, so reading false proves the setting was stored before the
      // reset.
      Assert.False(PrefVal.player.boolean("sounds-enabled", true).value);
      Assert.False(PrefVal.player.boolean("music-enabled", true).value);
    }

    [Fact]
    public void musicFollowsTheMusicSettingAndSoundsTheSoundSetting() {
      var song = sound(clip("song", 1), type: AudioType.Music);
      var beep = sound(clip("beep", 1));
      // With sounds off only the music clip plays. With music off only the sound clip plays. That
      // gives exactly song, then beep.
      AudioSettings.soundsEnabled.value = false;
      song.play();
      beep.play();
      AudioSettings.soundsEnabled.value = true;
      AudioSettings.musicEnabled.value = false;
      song.play();
      beep.play();
      Assert.Equal(new[] { "song", "beep" }, PlayedSounds.all.Select(p => p.clip.name));
    }

    [Fact]
    public void soundPlayedInAllScenesIsKeptAndCanBeStopped() {
      var voice = sound(clip("voice", 5)).play(SoundInfo.PlayIn.allScenes);
      var source = PlayedSounds.all.Single().source;
      // Playing in all scenes puts the source in the DontDestroyOnLoad scene.
      Assert.Equal("DontDestroyOnLoad", source.gameObject.scene.name);
      voice.stop();
      // stop halts the source at once, and the object is gone a frame later. Stopping again, and
      // stopping the empty operations, must not throw.
      Assert.False(source.isPlaying);
      frames(1);
      Assert.True(source == null);
      voice.stop();
      SoundInfo.AudioOperations.empty.stop();
    }

    [Fact]
    public void playIfSetPlaysOnlyASetSound() {
      // A null reference, None and a destroyed asset all play nothing. Only a Some holding a live
      // asset plays.
      SoundInfo none = null;
      none.playIfSet();
      Option<SoundInfo>.None.playIfSet();
      var beep = sound(clip("beep", 1));
      UnityEngine.Object.DestroyImmediate(beep);
      beep.playIfSet();
      Assert.Empty(PlayedSounds.all);
      F.some(sound(clip("beep", 1))).playIfSet();
      Assert.Single(PlayedSounds.all);
    }

    [Fact]
    public void continuousSoundIsSilentWhileSoundIsOffAndGoesOnAfter() {
      var engine = clip("engine", 1);
      var player = continuous(engine, 0.5f);
      player.playWithVolume(0.8f);
      // 0.5 times 0.8 gives 0.4. With sounds off the source stops by the next frame. Once sounds
      // are back on, setVolume(0.2) gives 0.5 times 0.2, which is 0.1, on a playing source.
      near(0.4f, playing(engine).volume);
      AudioSettings.soundsEnabled.value = false;
      frames(1);
      Assert.Null(playing(engine));
      AudioSettings.soundsEnabled.value = true;
      frames(1);
      player.setVolume(0.2f);
      near(0.1f, playing(engine).volume);
    }

    [Fact]
    public void continuousSoundFadesOutThenStops() {
      var rocket = clip("rocket", 1);
      var player = continuous(rocket);
      player.play();
      player.fadeOut();
      seconds(0.25f);
      // Volume is about half 0.25 s into the fade, and the sound has stopped by 0.55 s. Playing
      // again starts at full volume.
      near(0.5f, playing(rocket).volume, 0.05f);
      seconds(0.3f);
      Assert.Null(playing(rocket));
      player.play();
      near(1, playing(rocket).volume);
    }

    [Fact]
    public void continuousSoundVolumeFollowsItsTargetsDistanceFromTheListener() {
      var roar = clip("roar", 1);
      var info = ScriptableObject.CreateInstance<ContinuousSoundInfo>();
      set(info, "_clip", roar);
      new GameObject("camera").AddComponent<AudioListener>();
      var player = new GameObject("rocket").AddComponent<ContinuousSoundPlayer>();
      // With an AudioListener at the origin and the last init argument true, the volume depends on
      // the target's position. The target at (10, 0, -5) gives 0.5, and at (0, 30, 0) it gives 0.
      player.init(info, false, true);
      var car = new GameObject("car");
      car.transform.position = new Vector3(10, 0, -5);
      player.playWithTarget(car);
      near(0.5f, playing(roar).volume);
      car.transform.position = new Vector3(0, 30, 0);
      frames(1);
      near(0, playing(roar).volume);
    }
  }
}
