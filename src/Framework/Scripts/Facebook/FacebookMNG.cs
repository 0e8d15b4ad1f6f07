using System;
using System.Collections.Generic;
using Facebook.Unity;

// Facebook friends shown beside the map levels; the player is signed in only when Facebook gives an access token.
public class FacebookMNG
{
    static FacebookMNG s_instance;

    public static FacebookMNG Instance
    {
        get { return s_instance ?? (s_instance = new FacebookMNG()); }
    }

    public void UpdateFacebookFriendsList(Action onSuccess, Action onError)
    {
        if (AccessToken.CurrentAccessToken == null)
        {
            onError();
            return;
        }
        PlayfabManager.Instance.GetFacebookFriends(friends => onSuccess(), onError);
    }

    // Friends at a level: none is known, as no friend's progress is fetched.
    public static List<PlayfabDataModelBase.FacebookFriendModel> GetFriendsData(int level)
    {
        return null;
    }
}
