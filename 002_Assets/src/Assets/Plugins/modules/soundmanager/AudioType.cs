namespace Assets.modules.module_sounds
{
    /// <summary>Which setting in <see cref="AudioSettings"/> turns a sound on and off.</summary>
    public enum AudioType { Music, Sound }
}
