using System.Linq;
using System.Reflection;
using Telvano.SoccerCORE;
using Telvano.SS.AI;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class TmpIssue7Counter : MonoBehaviour
    {
        public static System.Action<string> Out;
        void OnCollisionEnter(Collision c) { Out?.Invoke("[" + Time.time.ToString("F2") + "] ENTER " + c.collider.name + " y=" + transform.position.y + " v=" + GetComponent<Rigidbody>().velocity); }
        void OnCollisionExit(Collision c) { Out?.Invoke("[" + Time.time.ToString("F2") + "] EXIT " + c.collider.name + " y=" + transform.position.y); }
    }

    public class TmpIssue7Debug : EngineTest
    {
        readonly ITestOutputHelper o;
        public TmpIssue7Debug(ITestOutputHelper o)
        {
            this.o = o;
            Application.logMessageReceived += (c, s, t) => o.WriteLine("[" + Time.time.ToString("F2") + "] " + t + " " + c + (t == LogType.Exception || t == LogType.Error ? " | " + string.Join(" | ", (s ?? "").Split((char)10).Take(6)) : ""));
        }

        static void Call(string name, params object[] args)
        {
            typeof(MatchPlayTests).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        void State()
        {
            var sm = SequenceMNG.Instance;
            string s = "t=" + Time.time + " ts=" + Time.timeScale;
            if (sm != null && sm.PlayerAgent != null)
            {
                var a = sm.PlayerAgent.GetComponent<Agent>();
                s += " status=" + a.CurrentAgentStatus + " pos=" + a.transform.position;
            }
            if (BallController.Instance != null) s += " ballpos=" + BallController.Instance.CurrentBallPosition() + " mode=" + BallController.Instance.Ball.MovementMode + " tgt=" + BallController.Instance.BallTarget.transform.position;
            if (AIManager.Instance != null && AIManager.Instance.EnemyGoalkeeper != null) s += " gk=" + AIManager.Instance.EnemyGoalkeeper.transform.position;
            o.WriteLine(s);
        }

        [Fact]
        public void Wide()
        {
            Call("Launch", "MatchShot.json", SoccerCore.SCSequenceType.PlayerGamePlay, SoccerCore.SCSequenceDifficulty.NORMAL);
            EngineLoop.RunUntil(() => BallController.Instance != null && Time.timeScale == 0f && SSCamera.Instance.CurrentMode == CameraMode.INTERACTION, 5f);
            {
                var cam = SSCamera.Instance.Camera;
                Vector3 sp = cam.WorldToScreenPoint(new Vector3(4.3f, 1f, 45.5f));
                Ray r = Camera.main.ScreenPointToRay(sp);
                o.WriteLine("main=" + Camera.main.name + " cam=" + cam.name + " sp=" + sp + " ray=" + r.origin + " " + r.direction + " camPos=" + cam.transform.position + " rot=" + cam.transform.eulerAngles);
                foreach (var h in Physics.RaycastAll(r.origin, r.direction, 1000f, ~0)) o.WriteLine("hit " + h.collider.name + " " + h.point + " layer " + h.collider.gameObject.layer);
                o.WriteLine("sz angle=" + BallController.Instance.ShootZone.Angle + " pos=" + BallController.Instance.ShootZone.transform.position + " fwd=" + BallController.Instance.ShootZone.transform.forward);
            }
            Call("Swipe", BallController.Instance.CurrentBallPosition(), new Vector3(float.Parse(System.Environment.GetEnvironmentVariable("I7X") ?? "4.3"), 1f, 45.5f), null);
            for (int i = 0; i < 60; i++) { EngineLoop.Run(0.1f); State(); }
        }

        [Fact]
        public void Level1()
        {
            Call("Launch", System.Environment.GetEnvironmentVariable("I7L1") ?? "../../../src/Resources/Sequences/Level001_Play01.json", SoccerCore.SCSequenceType.PlayerGamePlay, SoccerCore.SCSequenceDifficulty.NORMAL);
            TmpIssue7Counter.Out = o.WriteLine;
            EngineLoop.RunUntil(() => BallController.Instance != null, 1f);
            BallController.Instance.Ball.gameObject.AddComponent<TmpIssue7Counter>();
            for (int i = 0; i < 40; i++) { EngineLoop.Run(0.1f); State(); if (AIManager.Instance != null) o.WriteLine("withball=" + (AIManager.Instance.AgentWithBall == null ? "-" : AIManager.Instance.AgentWithBall.name)); }
        }

        [Fact]
        public void Flow()
        {
            LevelPlay.ClearEventListeners();
            LevelPlay.SeedServer(SaveFolder, 16);
            LevelPlay.BootToMap();
            LevelPlay.TapLevelThenPlay(0);
            for (int i = 0; i < 60; i++) { EngineLoop.Run(0.5f); State(); if (AIManager.Instance != null) o.WriteLine("withball=" + (AIManager.Instance.AgentWithBall == null ? "-" : AIManager.Instance.AgentWithBall.name) + " cam=" + (SSCamera.Instance == null ? "-" : SSCamera.Instance.CurrentMode.ToString())); }
        }

        [Fact]
        public void Flow2()
        {
            LevelPlay.ClearEventListeners();
            LevelPlay.SeedServer(SaveFolder, 16);
            LevelPlay.BootToMap();
            LevelPlay.TapLevelThenPlay(0);
            Assert.True(EngineLoop.RunUntil(LevelPlay.WaitingForSwipe, 30f));
            o.WriteLine("SWIPE");
            LevelPlay.Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(float.Parse(System.Environment.GetEnvironmentVariable("I7X") ?? "8"), 1f, 45.5f));
            for (int i = 0; i < 30; i++) { EngineLoop.Run(0.2f); State(); }
        }

        [Fact]
        public void Keeper()
        {
            Call("Launch", "MatchKeeper.json", SoccerCore.SCSequenceType.GoalkeeperSequence, SoccerCore.SCSequenceDifficulty.NORMAL);
            MinigameGoalkeeper minigame = null;
            EngineLoop.RunUntil(() => (minigame = Object.FindObjectOfType<MinigameGoalkeeper>()) != null, 3f);
            EngineLoop.RunUntil(() => Time.timeScale == 0f && minigame.Trail.enabled, 8f);
            State();
            Vector3 shot = SequenceMNG.Instance.StartAgent.GetComponent<Agent>().CurrentActionPoint.AutoplayShootPoint.position;
            o.WriteLine("shot " + shot);
            Call("Swipe", shot + new Vector3(-1f, -0.8f, 0f), shot, minigame.MinigameCamera);
            var gk = AIManager.Instance.EnemyGoalkeeper;
            var f = typeof(Telvano.SS.PorteroIA).GetField("m_willSave", BindingFlags.NonPublic | BindingFlags.Instance);
            o.WriteLine("ptp=" + BallController.Instance.PathTargetPoint + " will=" + f.GetValue(gk));
            for (int i = 0; i < 80; i++) { EngineLoop.Frame(); o.WriteLine("will=" + f.GetValue(gk)); State(); }
        }
    }
}
