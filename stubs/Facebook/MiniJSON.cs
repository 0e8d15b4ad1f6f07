// Stand-in for Facebook.MiniJSON (the Facebook SDK is not here): src only imports the namespace; plain.
namespace Facebook.MiniJSON
{
    public static class Json
    {
    }
}
