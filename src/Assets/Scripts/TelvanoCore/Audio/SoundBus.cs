namespace Telvano.TelvanoCore.Audio
{
    public enum SoundBus
    {
        Music,
        Sfx,
        Voice
    }
}
