using System.Linq;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The swipe tutorials and the energy tutorial as TutorialConfiguration places them, played from the map.
    public class TutorialTests : EngineTest
    {
        static readonly Vector3 IntoTheGoal = new Vector3(1.5f, 1f, 45.5f);
        static readonly Vector3 WideOfThePost = new Vector3(4.3f, 1f, 45.5f);
        static Transform Tutorial(int index)
        {
            return MatchUI.Popup01 == null ? null : MatchUI.Popup01.Find("Tutorial" + index + "(Clone)");
        }

        static Transform EnergyTutorial()
        {
            return MatchUI.Popup01.Cast<Transform>().FirstOrDefault(p => p.GetComponentsInChildren<Text>().Any(t => t.text == Localization.Get("K_EnergyTutorial")));
        }

        // The first level's play shows the swipe tutorial TutorialConfiguration names for it (text, guide line, landmark); the shot removes it.
        [Fact]
        public void FirstLevelShowsItsSwipeTutorialUntilTheBallIsLaunched()
        {
            SeedServer();
            BootToMap();
            Assert.Equal(0, TutorialConfiguration.Instance.TS1Level);

            TapLevelThenPlay(0);
            Assert.True(EngineLoop.RunUntil(() => Tutorial(1) != null, 30f));

            Assert.Equal(Localization.Get("K_Tutorial1"), Tutorial(1).GetComponentInChildren<Text>().text);
            Transform lines = TutorialLines.Instance.transform;
            Assert.Equal(new[] { "TutorialLine01" }, lines.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
            Assert.Contains("[FTUE] Tutorial_ShootLeft_Start", LogMessages);
            Assert.False(SSHFlow.AllowCameraInput);

            ShootAt(IntoTheGoal);
            EngineLoop.Run(0.5f);

            Assert.Null(Tutorial(1));
            Assert.DoesNotContain(lines.Cast<Transform>(), t => t.gameObject.activeSelf);
        }

        // Once misses cost energy, the first one shows the energy tutorial, which holds the swipe until OK and is saved as shown;
        // the next miss, and a restart, do not bring it back.
        [Fact]
        public void EnergyTutorialShowsOnTheFirstMissOnly()
        {
            SeedServer();
            BootWithLevelsCleared(TutorialConfiguration.Instance.EnergyUnlockLevel);
            Assert.False(SSHFlow.EnergyTutorialAlreadyShowed());
            int loads = 0, ends = 0;
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => loads++);
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceEnd, () => ends++);
            TapLevelThenPlay(0);

            ShootAt(WideOfThePost);
            Assert.True(EngineLoop.RunUntil(() => EnergyTutorial() != null, 20f));
            Assert.Equal(1, SSHProgressData.Instance.EnergyTutorialShown);
            Assert.True(SSHFlow.EnergyUnlocked);
            Assert.True(EngineLoop.RunUntil(() => loads == 2 && BallController.Instance.BallSwipe.m_SwipeTrail != null, 20f));
            EngineLoop.Run(1f);
            Assert.True(SSCamera.Instance.BlockInput);
            Assert.False(BallController.Instance.BallSwipe.m_SwipeTrail.enabled);

            EnergyTutorial().GetComponentInChildren<Button>().Press();
            EngineLoop.Frame();
            Assert.Null(EnergyTutorial());
            Assert.True(BallController.Instance.BallSwipe.m_SwipeTrail.enabled);

            ShootAt(WideOfThePost);
            Assert.True(EngineLoop.RunUntil(() => ends == 2, 20f));
            EngineLoop.Run(2f);
            Assert.Null(EnergyTutorial());

            Restart();
            BootToMap();
            Assert.Equal(1, SSHProgressData.Instance.EnergyTutorialShown);
            Assert.True(SSHFlow.EnergyTutorialAlreadyShowed());
        }
    }
}
