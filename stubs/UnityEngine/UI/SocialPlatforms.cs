// Stand-in for UnityEngine.SocialPlatforms.Impl (Unity engine is not here): src only imports the namespace; plain.
namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile
    {
    }
}
