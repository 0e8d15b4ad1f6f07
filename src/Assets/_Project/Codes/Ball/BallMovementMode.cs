namespace Telvano.SS.Ball
{
    public enum BallMovementMode
    {
        Init,
        Path,
        Free,
        Animation,
        Goal,
        Out,
        GoalKeeper
    }
}
