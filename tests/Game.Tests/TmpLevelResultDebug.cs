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
        public TmpLevelResultDebug(ITestOutputHelper o) { this.o = o; Application.logMessageReceived += (c, s, t) => { if ((t == LogType.Exception || t == LogType.Error) && !s.Contains("Popularity")) o.WriteLine("ERR " + c + " " + string.Join(" | ", s.Split((char)10).Take(4))); }; }

        bool ready;
        [Fact]
        public void Dbg()
        {
            LevelPlay.ClearEventListeners();
            LevelPlay.SeedServer(SaveFolder, 16);
            LevelPlay.BootWithLevelsCleared(0);
            foreach (SCEvents.SCEventTypes type in System.Enum.GetValues(typeof(SCEvents.SCEventTypes))) { var tt = type; if (tt.ToString().StartsWith("BallCollided")) continue; SCEvents.Subscribe(type, () => o.WriteLine("EVT " + tt + " t=" + Time.unscaledTime + " ts=" + Time.timeScale)); }
            SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, () => ready = true);
            LevelPlay.TapLevelThenPlay(1);
            for (int shot = 0; shot < 3; shot++)
            {
                ready = false;
                bool ok = false;
                for (int i = 0; i < 600 && !ok; i++)
                {
                    EngineLoop.Frame();
                    if (SequenceMNG.Instance == null || SequenceMNG.Instance.PlayerAgent == null) continue;
                    var a = SequenceMNG.Instance.PlayerAgent.GetComponent<Telvano.SS.AI.Agent>();
                    if (i % 30 == 0) o.WriteLine("t=" + Time.unscaledTime + " ts=" + Time.timeScale + " cam=" + SSCamera.Instance.CurrentMode + " player=" + a.CurrentAgentStatus + " ball=" + BallController.Instance.Ball.MovementMode + " " + BallController.Instance.Ball.transform.position + " swipe=" + (BallController.Instance.BallSwipe != null && BallController.Instance.BallSwipe.m_SwipeTrail.enabled));
                    ok = ready;
                }
                o.WriteLine("waiting swipe " + ok + " t=" + Time.unscaledTime + " ts=" + Time.timeScale);
                LevelPlay.Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(4.3f, 1f, 45.5f));
                EngineLoop.Run(3f);
                o.WriteLine("score " + TrainingPlay.Instance.Score + " cleared=" + SSHProgressData.Instance.IsLevelCleared(1));
            }
            for (int i = 0; i < 10; i++)
            {
                EngineLoop.Run(0.5f);
                o.WriteLine("t=" + Time.unscaledTime + " popup=" + (Object.FindObjectOfType<LevelEndGUI>() != null) + " stars=" + SSHProgressData.Instance.IsLevelChallengeCompleted(1, 0) + SSHProgressData.Instance.IsLevelChallengeCompleted(1, 1) + SSHProgressData.Instance.IsLevelChallengeCompleted(1, 2));
            }
            Assert.True(false);
        }
    }
}
