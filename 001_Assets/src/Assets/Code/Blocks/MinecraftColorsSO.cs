/*
 * An asset holding UI colors for upgrade levels, the selected upgrade and tool lock state; the
 * values written here are defaults that an asset's saved values replace.
 */
using UnityEngine;

namespace Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Colors")]
  public class MinecraftColorsSO : ScriptableObject {
    /// <summary>
    /// Color32 converts implicitly to Color, so each 0 to 255 channel is stored as 0 to 1.
    /// </summary>
    [SerializeField] Color _selectedUpgrade = new Color32(182, 182, 182, 255);
    [SerializeField] Color _upgradeLevel0 = new Color32(69, 69, 69, 255);
    [SerializeField] Color _upgradeLevel1 = new Color32(65, 107, 0, 255);
    [SerializeField] Color _upgradeLevel2 = new Color32(0, 87, 132, 255);
    [SerializeField] Color _upgradeLevel3 = new Color32(108, 0, 131, 255);
    [SerializeField] Color _upgradeLevel4 = new Color32(174, 102, 0, 255);
    [SerializeField] Color _toolLocked = Color.gray;
    [SerializeField] Color _toolUnlocked = Color.white;

    /// <summary>
    /// Levels 0 to 3 each have their own color, and every higher level, for example 7, gets
    /// _upgradeLevel4.
    /// </summary>
    public Color upgradeColor(ushort level) {
      switch (level) {
        case 0:
          return _upgradeLevel0;
        case 1:
          return _upgradeLevel1;
        case 2:
          return _upgradeLevel2;
        case 3:
          return _upgradeLevel3;
        default:
          return _upgradeLevel4;
      }
    }

    public Color selectedUpgrade => _selectedUpgrade;
    public Color upgradeLevel0 => _upgradeLevel0;
    public Color upgradeLevel1 => _upgradeLevel1;
    public Color upgradeLevel2 => _upgradeLevel2;
    public Color upgradeLevel3 => _upgradeLevel3;
    public Color upgradeLevel4 => _upgradeLevel4;
    public Color toolLocked => _toolLocked;
    public Color toolUnlocked => _toolUnlocked;
  }
}
