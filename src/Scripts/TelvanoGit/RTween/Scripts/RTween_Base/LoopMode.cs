namespace Telvano.RTween
{
    public enum LoopMode
    {
        Loop,
        Yoyo
    }
}
