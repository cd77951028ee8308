/*
 * Inspector asset that holds optional voice clips for menu moments and level endings, plus the
 * start screen's delay. Each serialized SoundInfoOption is exposed as an Option<SoundInfo>
 * property, so an unset slot reads as None and the caller plays nothing.
 */
using Assets.modules.module_sounds;
using com.beltelor.TLPLib.Data;
using com.beltelor.TLPLib.Functional;
using UnityEngine;

namespace Assets.Code.GameType {
  /// <summary>The game's voice-over: what the mascot says on the menu screens and at the level's end.</summary>
  [CreateAssetMenu(menuName = "Game/Sound module")]
  public class SoundModule : ScriptableObject {
    [SerializeField] SoundInfoOption _startScreenSound;
    [SerializeField] SoundInfoOption _carScreenSound;
    [SerializeField] SoundInfoOption _levelScreenSound;
    [SerializeField] SoundInfoOption _levelSelectedSound;
    [SerializeField] SoundInfoOption _boxShownSound;
    [SerializeField] SoundInfoOption _wonCarSound;
    [SerializeField] SoundInfoOption _wonCoinsSound;
    [SerializeField] SoundInfoOption _getBackForMoreCoinsSound;
    [SerializeField] SoundInfoOption _watchAdToGetMoreCoins;
    [SerializeField] SoundInfoOption _finishedAllLevels;
    /// <summary>
    /// Only the start screen sound has a delay setting here; the other clips carry no timing of
    /// their own.
    /// </summary>
    [SerializeField] Duration _startSoundDelay;

    /// <summary>
    /// Relies on SoundInfoOption converting to Option&lt;SoundInfo&gt;; every property below does
    /// the same.
    /// </summary>
    public Option<SoundInfo> startScreenSound => _startScreenSound;
    /// <summary>How long the start screen waits before its sound.</summary>
    public Duration startSoundDelay => _startSoundDelay;
    public Option<SoundInfo> carScreenSound => _carScreenSound;
    public Option<SoundInfo> levelScreenSound => _levelScreenSound;
    public Option<SoundInfo> levelSelectedSound => _levelSelectedSound;
    public Option<SoundInfo> boxShownSound => _boxShownSound;
    public Option<SoundInfo> wonCarSound => _wonCarSound;
    public Option<SoundInfo> wonCoinsSound => _wonCoinsSound;
    public Option<SoundInfo> getBackForMoreCoinsSound => _getBackForMoreCoinsSound;
    public Option<SoundInfo> watchAdToGetMoreCoins => _watchAdToGetMoreCoins;
    public Option<SoundInfo> finishedAllLevels => _finishedAllLevels;
  }
}
