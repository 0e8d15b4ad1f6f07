// Stand-in for Facebook.Unity's AccessToken (the Facebook SDK is not here): the player is never signed in, so there is no token.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get { return null; } }

        public string TokenString { get; }
    }
}
