using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ConnectionTests : EngineTest
    {
        static Transform PopupLayer()
        {
            return GameObject.Find("GlobalCanvas").transform.Find("PopUpLayers/PopUp02");
        }

        static string[] PopupTexts()
        {
            return PopupLayer().GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        }

        static void Boot()
        {
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
        }

        // With the server unavailable the boot login fails, the no-connection popup shows, and a retry once it is back logs in.
        [Fact]
        public void UnavailableServerShowsPopupAndRetryRecovers()
        {
            StandInServer.Unavailable = true;
            Boot();
            EngineLoop.Run(0.5f);

            Assert.False(PlayfabManager.Instance.LoggedIn);
            Assert.Contains(Localization.Get("K_ConnectionLost"), PopupTexts());

            StandInServer.Unavailable = false;
            Assert.True(EngineLoop.RunUntil(() => PlayfabManager.Instance.LoggedIn, 3f));
            EngineLoop.Run(2.5f);

            Assert.Empty(PopupTexts());
        }

        // Two failed tries end in the check-your-connection popup; its OK tries again, and recovers once the server is back.
        [Fact]
        public void FailedRetriesAskToCheckTheConnectionAndOkTriesAgain()
        {
            StandInServer.Unavailable = true;
            Boot();
            EngineLoop.Run(6f);

            Assert.False(PlayfabManager.Instance.LoggedIn);
            Assert.Contains(Localization.Get("K_ConnectionLostCheck"), PopupTexts());
            Assert.DoesNotContain(Localization.Get("K_ConnectionLost"), PopupTexts());

            StandInServer.Unavailable = false;
            Button ok = PopupLayer().GetComponentsInChildren<Button>().Single();
            ok.Press();
            Assert.Contains(Localization.Get("K_ConnectionLost"), PopupTexts());
            Assert.True(EngineLoop.RunUntil(() => PlayfabManager.Instance.LoggedIn, 3f));
        }

        // A logged-in player who loses the server mid-game gets the popup; the retry restores the session only.
        [Fact]
        public void ConnectionLostAfterLoginRetriesSessionLogin()
        {
            Boot();
            Assert.True(EngineLoop.RunUntil(() => PlayfabManager.Instance.LoggedIn, 5f));
            EngineLoop.Run(1f);

            StandInServer.Unavailable = true;
            PlayfabManager.Instance.GetTime(time => { });
            EngineLoop.Frame();

            Assert.True(PlayfabManager.Instance.ConnectionLost);
            Assert.Contains(Localization.Get("K_ConnectionLost"), PopupTexts());

            StandInServer.Unavailable = false;
            Assert.True(EngineLoop.RunUntil(() => PlayfabManager.Instance.LoggedIn, 3f));
            Assert.False(PlayfabManager.Instance.ConnectionLost);
        }
    }
}
