using Telvano.SS.AI;
using Telvano.SS.Ball;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The minigames in the map's levels: the penalty the player keeps (a goalkeeper sequence) and the fight on the way to the shot.
    public class MinigameLevelTests : EngineTest
    {
        const int PenaltyLevel = 7;
        const int FightLevel = 9;
        int m_loads;

        public MinigameLevelTests()
        {
            ClearEventListeners();
        }

        // A player who cleared the levels before this one plays it from the map (energy counts by then).
        void PlayFromTheMap(int level)
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(level - 1);
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, () => m_loads++);
            TapLevelThenPlay(level);
        }

        static string Score()
        {
            return Object.FindObjectOfType<MatchUI>().transform.Find("UI/MatchUI/ScoreMatch/BaseScore/LabelText").GetComponent<Text>().text;
        }

        static Vector3 PenaltyShot()
        {
            return SequenceMNG.Instance.StartAgent.GetComponent<Agent>().CurrentActionPoint.AutoplayShootPoint.position;
        }

        // The first penalty is the keeper's tutorial: time stops as the shot flies; a swipe onto it saves it, and the level goes on
        // to the player's own shot with no energy spent and the score unchanged.
        [Fact]
        public void SavedPenaltyLeadsToTheNextSequence()
        {
            PlayFromTheMap(PenaltyLevel);
            MinigameGoalkeeper keeper = null;
            Assert.True(EngineLoop.RunUntil(() => (keeper = Object.FindObjectOfType<MinigameGoalkeeper>()) != null && Time.timeScale == 0f && keeper.Trail.enabled, 40f));
            Swipe(PenaltyShot() + new Vector3(-1f, -0.8f, 0f), PenaltyShot(), keeper.MinigameCamera);

            Assert.True(EngineLoop.RunUntil(() => AIManager.Instance.EnemyGoalkeeper.GoalKeeperBallOwner, 5f));
            Assert.True(EngineLoop.RunUntil(() => m_loads == 2 && WaitingForSwipe(), 20f));
            Assert.Equal(16, SSHProgressData.Instance.EnergyUnits);
            Assert.Equal("0-0", Score());
        }

        // Past the tutorial the shot only slows down; a swipe away from it lets the penalty in: the opponents score and the level goes on.
        [Fact]
        public void MissedPenaltyIsTheOpponentsGoal()
        {
            PlayerPrefs.SetInt("GOALKEEPER_MINIGAME_TUTORIAL", 1);
            PlayFromTheMap(PenaltyLevel);
            MinigameGoalkeeper keeper = null;
            Assert.True(EngineLoop.RunUntil(() => (keeper = Object.FindObjectOfType<MinigameGoalkeeper>()) != null && keeper.Trail.enabled
                && BallController.Instance.Ball.MovementMode == BallMovementMode.Path, 40f));
            Swipe(PenaltyShot(), new Vector3(-2.4f, 1.2f, 44.5f), keeper.MinigameCamera);

            Assert.True(EngineLoop.RunUntil(() => Score() == "0-1", 10f));
            Assert.False(AIManager.Instance.EnemyGoalkeeper.GoalKeeperBallOwner);
            Assert.True(EngineLoop.RunUntil(() => m_loads == 2 && WaitingForSwipe(), 20f));
            Assert.Equal(16, SSHProgressData.Instance.EnergyUnits);
        }

        // Taps a finger on the screen every fifth of a second while the fight lasts; returns whether the ball was lost.
        static bool TapThroughTheFight(bool tap)
        {
            bool lost = false;
            SCEvents.Subscribe(SCEvents.SCEventTypes.BallLost, () => lost = true, true);
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MinigameFightStandard>() != null, 40f));
            for (int frame = 0; frame < 600 && !lost && !WaitingForSwipe(); frame++)
            {
                Input.SetMouse(new Vector3(540, 960), tap && frame % 12 == 0);
                EngineLoop.Frame();
            }
            return lost;
        }

        // Tapping at the defender's pace keeps the ball through the fight, up to the shot.
        [Fact]
        public void FightWonByTapping()
        {
            PlayFromTheMap(FightLevel);
            Assert.False(TapThroughTheFight(true));
            Assert.True(WaitingForSwipe());
            Assert.Null(Object.FindObjectOfType<MinigameFightStandard>());
        }

        // Without taps the defender steals the ball: the play fails, costs a unit of energy and starts again.
        [Fact]
        public void FightLostWithoutTapping()
        {
            PlayFromTheMap(FightLevel);
            Assert.True(TapThroughTheFight(false));
            Assert.True(EngineLoop.RunUntil(() => m_loads == 2, 20f));
            Assert.Equal(15, SSHProgressData.Instance.EnergyUnits);
        }
    }
}
