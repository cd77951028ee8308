/*
 * Holds two serializable settings, a float world unlock duration with no unit stated and a
 * day-unlocks flag, and only stores and formats them.
 */
using System;

namespace Assets.Code.Configuration
{
    [Serializable]
    public struct GeneralGameSettingsKids
    {
        public float worldUnlockDuration;
        public bool dayUnlocks;

        public GeneralGameSettingsKids(float worldUnlockDuration, bool dayUnlocks)
        {
            this.worldUnlockDuration = worldUnlockDuration;
            this.dayUnlocks = dayUnlocks;
        }

        public override string ToString()
        {
            return $"{nameof(GeneralGameSettingsKids)}[{nameof(worldUnlockDuration)}: {worldUnlockDuration}, " + $"{nameof(dayUnlocks)}: {dayUnlocks}, " + "]";
        }
    }
}
