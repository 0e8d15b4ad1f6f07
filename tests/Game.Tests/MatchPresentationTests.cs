using System.Linq;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // What shows the match: the HUD, the cut-scenes, the pause popup, the camera modes and the effects.
    public class MatchPresentationTests : EngineTest
    {
        public MatchPresentationTests()
        {
            ClearEventListeners();
        }

        // Play of a level from the map (the server seeded), until its first sequence is loaded.
        internal static void PlayLevel(int level)
        {
            BootToMap();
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

        // The first level's shooter waits for the swipe; the player swipes from the ball into the goal.
        internal static void ShootIntoGoal()
        {
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 20f));
            Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(1.5f, 1f, 45.5f));
        }

        // A finger down and up in the middle of the screen.
        static void TapTheScreen()
        {
            Input.SetMouse(new Vector3(540, 960), true);
            EngineLoop.Frame();
            Input.SetMouse(new Vector3(540, 960), false);
            EngineLoop.Frame();
        }

        // In a loaded match the HUD shows the score and the sequence's minute; the shot waits in interaction mode, the camera
        // follows the ball swiped at goal in its shot mode, the scoreboard counts the goal, its effect spawns and the camera celebrates.
        [Fact]
        public void GoalShowsOnTheHudAndTheCameraFollowsAndCelebratesIt()
        {
            SeedServer();
            PlayLevel(0);
            Assert.False(Hud("ScoreMatch").gameObject.activeSelf);
            Assert.Equal("0-0", Label("ScoreMatch/BaseScore"));
            Assert.Equal("78'", Label("ScoreMatch/TimerContainer"));

            ShootIntoGoal();
            Assert.Equal(CameraMode.GOAL, SSCamera.Instance.CurrentMode);
            Assert.Same(BallController.Instance.Ball.transform, SSCamera.Instance.CameraTarget.Target);

            Assert.True(EngineLoop.RunUntil(() => Label("ScoreMatch/BaseScore") == "1-0", 6f));
            Assert.NotNull(SequenceMNG.Instance.transform.Find("GoalFX(Clone)"));
            Assert.True(EngineLoop.RunUntil(() => SSCamera.Instance.CurrentMode == CameraMode.CELEBRATION, 3f));
        }

        // The match score, hidden in the first levels, shows in the level after MatchScoreUnlockLevel.
        [Fact]
        public void MatchScoreShowsAfterItsUnlockLevel()
        {
            SeedServer();
            BootWithLevelsCleared(TutorialConfiguration.Instance.MatchScoreUnlockLevel);
            bool loaded = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => loaded = true, true);
            TapLevelThenPlay(TutorialConfiguration.Instance.MatchScoreUnlockLevel + 1);

            Assert.True(EngineLoop.RunUntil(() => loaded, 30f));
            Assert.True(Hud("ScoreMatch").gameObject.activeInHierarchy);
        }

        // The intro cut-scenes play before the first sequence: the players' walk seen by one of its cameras, then the handshake;
        // a tap skips each, and the first sequence loads once the second has faded out.
        [Fact]
        public void IntroCutScenesPlayInTurnAndATapSkipsEach()
        {
            SeedServer();
            BootToMap();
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

            TapTheScreen();
            EngineLoop.Frame();
            Assert.False(walk.gameObject.activeSelf);
            Assert.True(handshake.gameObject.activeSelf);

            TapTheScreen();
            Assert.False(loaded);
            Assert.True(EngineLoop.RunUntil(() => loaded, 1f));
            Assert.Null(cutScenes.Find("MatchIntro_Handshake(Clone)"));
        }

        // In a drill (no time stop) the pause button stops time under the pause popup; Resume closes it and time runs again.
        [Fact]
        public void PauseStopsTimeAndResumeRestartsIt()
        {
            SeedServer();
            PlayLevel(1);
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
