using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EditorLauncherTests : EngineTest
    {
        // The scenes a designer has open for a play-test: the global scene, the gameplay scene with a play laid out in it, and the launcher's.
        void OpenPlayTest(string sequence)
        {
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllText(Path.Combine(SaveFolder, "PlayFabStandIn.json"),
                "{\"TitleData\":{\"IOS_VERSION\":\"1.0.0\",\"ANDROID_VERSION\":\"1.0.0\"},\"VirtualCurrencyDefaults\":{\"CO\":120,\"PO\":35,\"EN\":16}}");
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            EngineLoop.Frame();
            Assert.True(EngineLoop.RunUntil(() => SSHMenu.Instance.MapUI != null && !SSHMenu.Instance.IsLoading(), 15f));
            SceneManager.LoadScene("MatchGamePlay", LoadSceneMode.Additive);
            EngineLoop.Frame();
            SequenceMNG.Instance.New();
            SequenceMNG.Instance.LoadJsonData(sequence);
            SceneManager.LoadScene("EditorPlayTest", LoadSceneMode.Additive);
        }

        // A sequence JSON without the ball, which the start of a play puts at the starting agent's feet.
        static string Layout(string json)
        {
            var node = System.Text.Json.Nodes.JsonNode.Parse(json).AsObject();
            node.Remove("ballPosition");
            return node.ToJsonString();
        }

        // J23: the launcher exports the scene's play to JSON, plays it from that JSON, and the play exports back the same layout.
        [Fact]
        public void LauncherPlaysTheScenesSequenceFromJsonAndExportsItBack()
        {
            string layout = Resources.Load<TextAsset>("Sequences/Level001_Play01").text;
            OpenPlayTest(layout);
            string exported = SequenceMNG.Instance.GetJson();
            int loads = 0;
            string reexported = null;
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () =>
            {
                loads++;
                reexported = reexported ?? SequenceMNG.Instance.GetJson();
            });

            Assert.True(EngineLoop.RunUntil(() => loads == 1, 10f));
            EngineLoop.Frame();

            Assert.True(SceneManager.GetSceneByName("MatchArt").isLoaded);
            Assert.True(Telvano.SoccerCORE.SoccerCore.IsSCEditorLauncher);
            Assert.Equal(new Vector3(0, 0, 18), SequenceMNG.Instance.PlayerAgent.transform.position);
            Assert.Contains(SequenceMNG.Instance.PlayerAgent.transform.Cast<Transform>(), t => t.name == "HeroAgentMark(Clone)");
            Assert.Equal(Layout(exported), Layout(reexported));
        }
    
        static string Data(string name, [CallerFilePath] string source = "")
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(source), "Data", name));
        }

        static bool WaitingForSwipe()
        {
            return BallController.Instance != null && Time.timeScale == 0f && SSCamera.Instance.CurrentMode == CameraMode.INTERACTION;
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

        // A miss in a play-test: the retry is free, and when the play ends the launcher plays it again from the same JSON.
        [Fact]
        public void MissedPlayIsRetriedFreeThenLaunchedAgain()
        {
            OpenPlayTest(Data("MatchShot.json"));
            var starts = new List<Vector3>();
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => starts.Add(SequenceMNG.Instance.PlayerAgent.transform.position));
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 10f));

            Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(4.3f, 1f, 45.5f));
            Assert.True(EngineLoop.RunUntil(() => starts.Count == 2, 30f));

            Assert.True(LevelManager.Instance.IsFreeRetry());
            Assert.Equal(new[] { new Vector3(0, 0, 26), new Vector3(0, 0, 26) }, starts);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 10f));
        }
    }
}
