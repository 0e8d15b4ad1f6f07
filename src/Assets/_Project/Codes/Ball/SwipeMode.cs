namespace Telvano.SS.Ball
{
    public enum SwipeMode
    {
        Default,
        Pass,
        Shoot,
        MoveBall
    }
}
