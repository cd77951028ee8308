using System;
using com.beltelor.TLPLib.unity_serialization;

namespace Assets.modules.module_sounds
{
    /// <summary>A sound that may be left unset in the editor.</summary>
    [Serializable]
    public class SoundInfoOption : UnityOption<SoundInfo> { }
}
