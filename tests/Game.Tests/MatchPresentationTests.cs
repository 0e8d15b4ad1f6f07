using System.IO;
using System.Linq;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // J10: what shows the match: the HUD, the cut-scenes, the pause popup, the camera modes and the effects.
    public class MatchPresentationTests : EngineTest
    {
        public MatchPresentationTests()
        {
            ClearEventListeners();
        }

        // The event bus is static: drop the listeners left by objects of an earlier run of the player.
        internal static void ClearEventListeners()
        {
            foreach (SCEvents.SCEventTypes type in System.Enum.GetValues(typeof(SCEvents.SCEventTypes)))
            {
                SCEvents.Subscribe(type, () => { });
                SCEvents.ClearEvent(type);
            }
        }

        // Boots to the map with the title data the boot checks and a new player's wallet.
        internal static void BootToMap(string saveFolder)
        {
            Directory.CreateDirectory(saveFolder);
            File.WriteAllText(Path.Combine(saveFolder, "PlayFabStandIn.json"),
                "{\"TitleData\":{\"IOS_VERSION\":\"1.0.0\",\"ANDROID_VERSION\":\"1.0.0\"},\"VirtualCurrencyDefaults\":{\"CO\":120,\"PO\":35,\"EN\":16}}");
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI != null && !SSHMenu.Instance.IsLoading(), 15f));
        }

        // Play of a level from the map, until its first sequence is loaded.
        internal static void PlayLevel(string saveFolder, int level)
        {
            BootToMap(saveFolder);
            bool loaded = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => loaded = true, true);
            SSHMenu.Instance.LaunchLevel(level);
            Assert.True(EngineLoop.RunUntil(() => loaded, 20f));
        }

        static Transform Hud(string path)
        {
            return Object.FindObjectOfType<MatchUI>().transform.Find("UI/MatchUI/" + path);
        }

        static string Label(string path)
        {
            return Hud(path + "/LabelText").GetComponent<Text>().text;
        }

        static bool WaitingForSwipe()
        {
            return Time.timeScale == 0f && SSCamera.Instance.CurrentMode == CameraMode.INTERACTION;
        }

        // The first level's shooter waits for the swipe; the player swipes from the ball into the goal.
        internal static void ShootIntoGoal()
        {
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 20f));
            Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(1.5f, 1f, 45.5f));
        }

        static void Swipe(Vector3 worldFrom, Vector3 worldTo)
        {
            Camera camera = SSCamera.Instance.Camera;
            Vector3 from = camera.WorldToScreenPoint(worldFrom);
            Vector3 to = camera.WorldToScreenPoint(worldTo);
            Input.SetMouse(from, true);
            EngineLoop.Frame();
            for (int i = 1; i <= 10; i++)
            {
                Input.SetMouse(Vector3.Lerp(from, to, i / 10f), true);
                EngineLoop.Frame();
            }
            Input.SetMouse(to, false);
            EngineLoop.Frame();
        }

        static void Tap()
        {
            Input.SetMouse(new Vector3(540, 960), true);
            EngineLoop.Frame();
            Input.SetMouse(new Vector3(540, 960), false);
            EngineLoop.Frame();
        }

        // J10: in a loaded match the HUD shows the score and the sequence's minute; the shot waits in interaction mode, the camera
        // follows the ball swiped at goal in its shot mode, the scoreboard counts the goal, its effect spawns and the camera celebrates.
        [Fact]
        public void GoalShowsOnTheHudAndTheCameraFollowsAndCelebratesIt()
        {
            PlayLevel(SaveFolder, 0);
            Assert.Equal("0-0", Label("ScoreMatch/BaseScore"));
            Assert.Equal("78'", Label("ScoreMatch/TimerContainer"));

            ShootIntoGoal();
            Assert.Equal(CameraMode.GOAL, SSCamera.Instance.CurrentMode);
            Assert.Same(BallController.Instance.Ball.transform, SSCamera.Instance.CameraTarget.Target);

            Assert.True(EngineLoop.RunUntil(() => Label("ScoreMatch/BaseScore") == "1-0", 6f));
            Assert.NotNull(SequenceMNG.Instance.transform.Find("GoalFX(Clone)"));
            Assert.True(EngineLoop.RunUntil(() => SSCamera.Instance.CurrentMode == CameraMode.CELEBRATION, 3f));
        }

        // The intro cut-scenes play before the first sequence: the players' walk seen by one of its cameras, then the handshake;
        // a tap skips each, and the first sequence loads once the second has faded out.
        [Fact]
        public void IntroCutScenesPlayInTurnAndATapSkipsEach()
        {
            BootToMap(SaveFolder);
            bool started = false, loaded = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.MatchStart, () => started = true, true);
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => loaded = true, true);
            SSHMenu.Instance.LaunchLevel(0);
            Assert.True(EngineLoop.RunUntil(() => started, 5f));
            EngineLoop.Frame();

            Transform cutScenes = MatchGamePlay_LS.Instance.transform.Find("CutScenes");
            Transform walk = cutScenes.Find("MatchIntro_PlayersWalk_01(Clone)") ?? cutScenes.Find("MatchIntro_PlayersWalk_02(Clone)");
            Transform handshake = cutScenes.Find("MatchIntro_Handshake(Clone)");
            Assert.True(walk.gameObject.activeSelf);
            Assert.False(handshake.gameObject.activeSelf);
            Assert.Single(new[] { walk.Find("Camera01"), walk.Find("Camera02") }, c => c.gameObject.activeSelf);

            Tap();
            EngineLoop.Frame();
            Assert.False(walk.gameObject.activeSelf);
            Assert.True(handshake.gameObject.activeSelf);

            Tap();
            Assert.False(loaded);
            Assert.True(EngineLoop.RunUntil(() => loaded, 1f));
            Assert.Null(cutScenes.Find("MatchIntro_Handshake(Clone)"));
        }

        // In a drill (no time stop) the pause button stops time under the pause popup; Resume closes it and time runs again.
        [Fact]
        public void PauseStopsTimeAndResumeRestartsIt()
        {
            PlayLevel(SaveFolder, 1);
            GameObject pause = Hud("ButtonPauseContainer").gameObject;
            Assert.True(EngineLoop.RunUntil(() => pause.activeInHierarchy && Time.timeScale == 1f, 20f));

            pause.transform.Find("ButtonPause").GetComponent<Button>().Press();
            EngineLoop.Frame();
            Transform popup = MatchUI.Popup01.Find("PauseMenu(Clone)");
            Assert.Equal(0f, Time.timeScale);

            popup.Find("ButtonContainer/Button01").GetComponent<Button>().Press();
            EngineLoop.Frame();
            Assert.Equal(1f, Time.timeScale);
            Assert.Null(MatchUI.Popup01.Find("PauseMenu(Clone)"));
            Assert.True(pause.activeSelf);
        }
    }
}
