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
            LevelPlay.Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(7f, 1f, 45.5f));
            for (int i = 0; i < 12; i++)
            {
                EngineLoop.Run(0.5f);
                if (SequenceMNG.Instance != null && SequenceMNG.Instance.PlayerAgent != null) { var a = SequenceMNG.Instance.PlayerAgent.GetComponent<Telvano.SS.AI.Agent>(); var awb = Telvano.SS.AI.AIManager.Instance.AgentWithBall; o.WriteLine(" player=" + a.CurrentAgentStatus + " pos=" + a.transform.position + " withBall=" + (awb == null ? "-" : awb.name) + " ball=" + BallController.Instance.Ball.MovementMode + " " + BallController.Instance.Ball.transform.position + " cam=" + SSCamera.Instance.CurrentMode); }
                o.WriteLine("t=" + Time.unscaledTime + " ts=" + Time.timeScale + " mec=" + MEC.Timing.LocalTime + " shop=" + (MatchUI.Popup02.GetComponentInChildren<ShopGUI>() != null) + " energy=" + SSHProgressData.Instance.EnergyUnits + " coins=" + SSHProgressData.Instance.Coins);
            }
            Assert.True(false);
        }
    }
}
