using System.Collections.Generic;
using System.Linq;
using Telvano.SS.Ball;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EditorLauncherTests : EngineTest
    {
        // The scenes a designer has open for a play-test, loaded as the player loads the scenes named at its start:
        // the global scene, the gameplay scene with the play laid out in it, and the launcher's.
        void OpenPlayTest()
        {
            SeedServer();
            SceneManager.LoadScene(SSHeroValues.GLOBAL_SCENE_NAME);
            SceneManager.LoadScene("MatchGamePlay", LoadSceneMode.Additive);
            SceneManager.LoadScene("EditorPlayTest", LoadSceneMode.Additive);
            EngineLoop.Frame();
        }

        // A sequence JSON without the ball, which the start of a play puts at the starting agent's feet.
        static string Layout(string json)
        {
            var node = System.Text.Json.Nodes.JsonNode.Parse(json).AsObject();
            node.Remove("ballPosition");
            return node.ToJsonString();
        }

        // The launcher exports the scene's play to JSON, plays it from that JSON, and the play exports back the same layout.
        [Fact]
        public void LauncherPlaysTheScenesSequenceFromJsonAndExportsItBack()
        {
            OpenPlayTest();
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
            Assert.Equal(new Vector3(0, 0, 26), SequenceMNG.Instance.PlayerAgent.transform.position);
            Assert.Contains(SequenceMNG.Instance.PlayerAgent.transform.Cast<Transform>(), t => t.name == "HeroAgentMark(Clone)");
            Assert.Equal(Layout(exported), Layout(reexported));
        }

        // A miss in a play-test: the retry is free, and when the play ends the launcher plays it again from the same JSON.
        [Fact]
        public void MissedPlayIsRetriedFreeThenLaunchedAgain()
        {
            OpenPlayTest();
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
