namespace Telvano.TelvanoCore.Quality
{
    public enum Quality
    {
        VeryLow,
        Low,
        Medium,
        Good,
        High,
        VeryHigh,
        Ultra
    }
}
