namespace Telvano
{
    public enum EasingType
    {
        Linear,
        SinIn,
        SinOut,
        SinInOut,
        Custom
    }
}
