using System.IO;
using System.Linq;
using Telvano.SS.CameraSystem;
using Telvano.SS.Ball;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class TmpLevelResultDebug : EngineTest
    {
        readonly ITestOutputHelper o;
        public TmpLevelResultDebug(ITestOutputHelper o) { this.o = o; Application.logMessageReceived += (c, s, t) => { if ((t == LogType.Exception || t == LogType.Error) && !s.Contains("Popularity") && !s.Contains("ShopGUI")) o.WriteLine("ERR " + c + " " + string.Join(" | ", s.Split((char)10).Take(6))); }; }

        [Fact]
        public void Dbg()
        {
            LevelPlay.ClearEventListeners();
            LevelPlay.SeedServer(SaveFolder, 16);
            LevelPlay.BootWithLevelsCleared(5);
            foreach (SCEvents.SCEventTypes type in System.Enum.GetValues(typeof(SCEvents.SCEventTypes))) { var tt = type; if (tt.ToString().StartsWith("BallCollided")) continue; SCEvents.Subscribe(type, () => o.WriteLine("EVT " + tt + " t=" + Time.unscaledTime + " ts=" + Time.timeScale)); }
            o.WriteLine("energy before " + SSHProgressData.Instance.EnergyUnits + " unl=" + SSHFlow.EnergyUnlocked);
            LevelPlay.TapLevelThenPlay(0);
            o.WriteLine("energy after " + SSHProgressData.Instance.EnergyUnits + " shop=" + (SSHMenu.Instance.MapUI.Bubble02.GetComponentInChildren<ShopGUI>() != null) + " launched=" + LevelManager.Instance.GetLaunchedLevelIndex());
            o.WriteLine("swipe1 " + EngineLoop.RunUntil(LevelPlay.WaitingForSwipe, 30f) + " t=" + Time.unscaledTime);
            { var b1 = BallController.Instance.BallSwipe; o.WriteLine("state1 init=" + SSCamera.Instance.Initialized + " mode=" + SSCamera.Instance.CurrentMode + " shootEn=" + b1.ShootEnabled + " valid=" + b1.ValidSwipInit + " trail=" + b1.m_SwipeTrail.enabled + " ball=" + BallController.Instance.CurrentBallPosition() + " cam=" + SSCamera.Instance.Camera.transform.position); }
            LevelPlay.Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(8f, 1f, 45.5f));
            bool last = true;
            o.WriteLine("swipe2 " + EngineLoop.RunUntil(() => { bool en = BallController.Instance != null && BallController.Instance.BallSwipe.m_SwipeTrail.enabled; if (en != last) { o.WriteLine("TRAIL " + en + " t=" + Time.unscaledTime); last = en; } return SSHProgressData.Instance.EnergyUnits == 0 && LevelPlay.WaitingForSwipe(); }, 30f) + " t=" + Time.unscaledTime);
            var bs = BallController.Instance.BallSwipe;
            o.WriteLine("state init=" + SSCamera.Instance.Initialized + " mode=" + SSCamera.Instance.CurrentMode + " shootEn=" + bs.ShootEnabled + " valid=" + bs.ValidSwipInit + " trail=" + bs.m_SwipeTrail.enabled + " trailActive=" + bs.m_SwipeTrail.gameObject.activeInHierarchy + " playing=" + ReplayMNG.Instance.Playing + " ball=" + BallController.Instance.CurrentBallPosition() + " cam=" + SSCamera.Instance.Camera.transform.position);
            LevelPlay.Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(8f, 1f, 45.5f));
            o.WriteLine("state init=" + SSCamera.Instance.Initialized + " mode=" + SSCamera.Instance.CurrentMode + " shootEn=" + bs.ShootEnabled + " valid=" + bs.ValidSwipInit + " trail=" + bs.m_SwipeTrail.enabled);
            for (int i = 0; i < 4; i++)
            {
                EngineLoop.Run(0.5f);
                if (SequenceMNG.Instance != null && SequenceMNG.Instance.PlayerAgent != null) { var a = SequenceMNG.Instance.PlayerAgent.GetComponent<Telvano.SS.AI.Agent>(); var awb = Telvano.SS.AI.AIManager.Instance.AgentWithBall; o.WriteLine(" player=" + a.CurrentAgentStatus + " pos=" + a.transform.position + " withBall=" + (awb == null ? "-" : awb.name) + " ball=" + BallController.Instance.Ball.MovementMode + " " + BallController.Instance.Ball.transform.position + " cam=" + SSCamera.Instance.CurrentMode); }
                o.WriteLine("t=" + Time.unscaledTime + " ts=" + Time.timeScale + " mec=" + MEC.Timing.LocalTime + " shop=" + (MatchUI.Popup02.GetComponentInChildren<ShopGUI>() != null) + " energy=" + SSHProgressData.Instance.EnergyUnits + " coins=" + SSHProgressData.Instance.Coins);
            }
            Assert.True(false);
        }
    }
}
