using System.Collections.Generic;
using System.Linq;
using Telvano.SoccerCORE;
using Telvano.SS;
using Telvano.SS.AI;
using Telvano.SS.Ball;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LaunchLevelTests : EngineTest
    {
        public LaunchLevelTests()
        {
            ClearEventListeners();
        }

        // What the sequence placed, read when SequenceLoaded is notified (before the agents start to move).
        class Placed
        {
            public Vector3[] Attack, Defense, ActionPoints, ControlPoints, DesmarkPoints;
            public Vector3 Ball, Goalkeeper;
            public bool PlayerStarts;
        }

        static Vector3[] Positions(IEnumerable<GameObject> objects)
        {
            return objects.Select(o => o.transform.position).ToArray();
        }

        static Vector3[] PositionsOf<T>() where T : Component
        {
            return Object.FindObjectsOfType<T>().Select(c => c.transform.position).ToArray();
        }

        // Plays a level from its map button; returns what its first sequence placed.
        static Placed PlayLevel(int level)
        {
            Placed placed = null;
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () =>
            {
                SequenceMNG sequence = SequenceMNG.Instance;
                placed = new Placed
                {
                    Attack = Positions(sequence.AttackAgents),
                    Defense = Positions(sequence.DefenseAgents),
                    ActionPoints = PositionsOf<ActionPoint>(),
                    ControlPoints = PositionsOf<ControlPoint>(),
                    DesmarkPoints = Positions(sequence.DesmarkPoints),
                    Ball = Object.FindObjectOfType<BallSim>().transform.position,
                    Goalkeeper = Object.FindObjectOfType<PorteroIA>().transform.position,
                    PlayerStarts = sequence.PlayerAgent == sequence.AttackAgents[0] && sequence.IsPlayerStartingAgent()
                };
            }, true);

            TapLevelThenPlay(level);
            EngineLoop.RunUntil(() => placed != null, 20f);
            return placed;
        }

        // A level button, then Play, loads the match scenes and places the agents, points, goalkeeper and ball of the level's first sequence.
        [Fact]
        public void PlayLoadsMatchScenesAndPlacesTheFirstSequence()
        {
            SeedServer();
            BootToMap();

            Placed placed = PlayLevel(0);

            Assert.NotNull(placed);
            Assert.All(new[] { "MatchArt", "MatchGamePlay", "MatchUIScene" }, s => Assert.True(SceneManager.GetSceneByName(s).isLoaded));
            Assert.Equal(new[] { new Vector3(0, 0, 18), new Vector3(-5, 0, 31) }, placed.Attack);
            Assert.Equal(new[] { new Vector3(0, 0, 27) }, placed.Defense);
            Assert.Equal(new[] { new Vector3(0, 0, 32) }, placed.ActionPoints);
            Assert.Equal(new[] { new Vector3(-5, 0, 31) }, placed.ControlPoints);
            Assert.Equal(new[] { new Vector3(-6, 0, 33) }, placed.DesmarkPoints);
            Assert.Equal(new Vector3(0, 0, 44), placed.Goalkeeper);
            Assert.Equal(new Vector3(0, 0, 18.6f), placed.Ball);
            Assert.True(placed.PlayerStarts);
            Assert.Equal(0, LevelManager.Instance.GetLaunchedLevelIndex());
        }

        // Every level of the map's seasons has its asset: its teams are known and each of its sequences has its play.
        [Fact]
        public void EveryLevelHasItsTeamsAndSequences()
        {
            SeedServer();
            BootToMap();

            for (int index = 0; index <= SSHProgressData.Instance.MaxLevel; index++)
            {
                Level level = LevelManager.Instance.GetLevel(index);
                Assert.NotNull(level.PlayerTeam);
                Assert.True(level.IsTraining || level.OpponentTeam != null, level.name);
                Assert.NotEmpty(level.Sequences);
                Assert.All(level.Sequences, s => Assert.NotNull(s.sequence));
            }
        }

        // The training level loads the training scenes instead, with its drill: the agent, the action point and the target.
        [Fact]
        public void TrainingLevelLoadsTheTrainingScenes()
        {
            SeedServer();
            BootWithLevelsCleared(0);

            Placed placed = PlayLevel(1);

            Assert.NotNull(placed);
            Assert.True(SceneManager.GetSceneByName("TrainingArt").isLoaded);
            Assert.False(SceneManager.GetSceneByName("MatchArt").isLoaded);
            Assert.True(SoccerCore.IsTraining);
            Assert.Equal(new[] { new Vector3(0, 0, 22) }, placed.Attack);
            Assert.Empty(placed.Defense);
            Assert.Equal(new[] { new Vector3(0, 1.5f, 44) }, PositionsOf<DianasPrefab>());
        }

        // Energy gate: once energy counts (level EnergyUnlockLevel cleared), Play with no energy opens the energy shop and launches nothing.
        [Fact]
        public void PlayWithoutEnergyOpensTheEnergyShop()
        {
            SeedServer(energy: 0);
            BootWithLevelsCleared(TutorialConfiguration.Instance.EnergyUnlockLevel);

            TapLevelThenPlay(0);
            EngineLoop.Run(1f);

            Assert.NotNull(SSHMenu.Instance.MapUI.Bubble02.GetComponentInChildren<ShopGUI>());
            Assert.NotNull(Object.FindObjectOfType<LaunchLevelGUI>());
            Assert.Equal(-1, LevelManager.Instance.GetLaunchedLevelIndex());
            Assert.False(SceneManager.GetSceneByName("MatchGamePlay").isLoaded);
        }
    }
}
