namespace Telvano.RTween
{
    public enum TimeMode
    {
        ScaledTime,
        UnscaledTime
    }
}
