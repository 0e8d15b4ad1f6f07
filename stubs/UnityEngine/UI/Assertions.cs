// Stand-in for UnityEngine.Assertions (Unity engine is not here): src only imports the namespace; no assertion is called.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
