using Telvano.SoccerCORE;
using Telvano.TelvanoCore.Quality;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class QualityTests : EngineTest
    {
        // The game's first scene holds the FPS label on its canvas.
        static Text FpsLabel()
        {
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
            return ShopTests.Find("GlobalCanvas/FPS").GetComponent<Text>();
        }

        // A quality button of the debug panel sets the quality, and the FPS label shows it with the frame time and rate.
        [Fact]
        public void QualityButtonSetsQualityShownByFpsLabel()
        {
            Text label = FpsLabel();
            var options = new QA_Quality();

            options.Ultra();
            EngineLoop.Run(0.5f, 1f / 50f);

            Assert.Equal(Quality.Ultra, QualitySystem.Instance.CurrentQuality);
            Assert.Equal(Mode.InGame, QualitySystem.Instance.CurrentMode);
            string[] lines = label.text.Split('\n');
            Assert.Equal("Ultra " + QualitySystem.Instance.DevicePower, lines[0]);
            Assert.Matches(@"^20\.0ms 50\.00FPS$", lines[1]);
        }

        // The ShowFPS button hides the label, and a second press shows it again; the target buttons set the frame rate.
        [Fact]
        public void ShowFpsButtonTogglesTheLabelAndTargetsSetFrameRate()
        {
            Text label = FpsLabel();
            var options = new QA_Quality();
            bool shown = ShowFPS.s_enabled;

            options.ShowFPS();
            Assert.Equal(!shown, label.gameObject.activeSelf);
            options.ShowFPS();
            Assert.Equal(shown, label.gameObject.activeSelf);

            options.Target30();
            Assert.Equal(30, Application.targetFrameRate);
            options.Target60();
            Assert.Equal(60, Application.targetFrameRate);
        }

        // On a screen narrower than 9:16 the goalkeeper minigame's camera widens its field of view in proportion.
        [Fact]
        public void NarrowScreenWidensTheMinigameCamera()
        {
            int height = Screen.height;
            try
            {
                Screen.height = 2400;
                MatchPlayTests.Launch("MatchKeeper.json", SoccerCore.SCSequenceType.GoalkeeperSequence);
                MinigameGoalkeeper minigame = null;
                Assert.True(EngineLoop.RunUntil(() => (minigame = Object.FindObjectOfType<MinigameGoalkeeper>()) != null, 3f));
                EngineLoop.Frame();

                Assert.Equal(75f, minigame.MinigameCamera.fieldOfView, 3);
            }
            finally
            {
                Screen.height = height;
            }
        }
    }
}
