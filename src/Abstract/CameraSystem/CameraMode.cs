namespace Telvano.SS.CameraSystem
{
    public enum CameraMode
    {
        INTERACTION,
        FOLLOW_BALL,
        FOLLOW_CHARACTER,
        GOAL,
        CELEBRATION
    }
}
