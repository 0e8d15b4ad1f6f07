namespace Telvano.Debugging
{
    public static class DebuggerCategories
    {
        public const string PLAYFAB = "PLAYFAB";
    }
}
