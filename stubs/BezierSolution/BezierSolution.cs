// Stand-in for the BezierSolution namespace (the asset is not here): the game only names it in a using line.
namespace BezierSolution
{
    internal static class NamespaceMarker
    {
    }
}
