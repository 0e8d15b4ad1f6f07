namespace Telvano.TelvanoCore.Quality
{
    // The menus and cut-scenes run in Cinematic mode, a match in InGame mode.
    public enum Mode
    {
        InGame,
        Cinematic
    }
}
