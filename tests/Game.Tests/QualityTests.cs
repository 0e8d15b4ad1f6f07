using Telvano.TelvanoCore.Quality;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class QualityTests : EngineTest
    {
        static Text FpsLabel()
        {
            var label = new GameObject("FPS");
            Text text = label.AddComponent<Text>();
            label.AddComponent<ShowFPS>();
            return text;
        }

        // J22: a quality button of the debug panel sets the quality, and the FPS label shows it with the frame time and rate.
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

        // A screen narrower than 9:16 widens the camera's field of view in proportion; a 9:16 screen keeps it.
        [Fact]
        public void NarrowScreenWidensCameraFieldOfView()
        {
            int width = Screen.width, height = Screen.height;
            try
            {
                Screen.width = 1080;
                Screen.height = 2400;
                var narrow = new GameObject("MatchCamera", typeof(Camera), typeof(CameraAspectRatioFix));
                EngineLoop.Frame();
                Screen.height = 1920;
                var normal = new GameObject("MenuCamera", typeof(Camera), typeof(CameraAspectRatioFix));
                EngineLoop.Frame();

                Assert.Equal(75f, narrow.GetComponent<Camera>().fieldOfView, 3);
                Assert.Equal(60f, normal.GetComponent<Camera>().fieldOfView, 3);
            }
            finally
            {
                Screen.width = width;
                Screen.height = height;
            }
        }
    }
}
