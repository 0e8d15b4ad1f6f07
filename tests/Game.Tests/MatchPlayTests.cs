using System.Collections.Generic;
using Telvano.SoccerCORE;
using Telvano.SS.AI;
using Telvano.SS.Ball;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // Shooting with a swipe, the match AI and the minigames through the match scenes that SoccerCore.LaunchSequence loads,
    // with the sequences in Data/ (action point children are local positions, as the sequence editor writes them).
    public class MatchPlayTests : EngineTest, System.IDisposable
    {
        readonly List<string> m_errors = new List<string>();
        readonly List<SCEvents.SCEventTypes> m_events = new List<SCEvents.SCEventTypes>();
        readonly System.Globalization.CultureInfo m_culture = System.Globalization.CultureInfo.CurrentCulture;

        public MatchPlayTests()
        {
            Application.logMessageReceived += OnLog;
        }

        public new void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            System.Globalization.CultureInfo.CurrentCulture = m_culture;
            base.Dispose();
        }

        void OnLog(string condition, string stack, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
                m_errors.Add(condition + " " + stack);
        }

        void Record(params SCEvents.SCEventTypes[] types)
        {
            foreach (SCEvents.SCEventTypes type in types)
            {
                SCEvents.Subscribe(type, () => { });
                SCEvents.ClearEvent(type); // listeners left by earlier tests' objects
                SCEvents.Subscribe(type, () => m_events.Add(type));
            }
        }

        // The sequence config as LevelManager builds it for a match sequence (replays off).
        internal static void Launch(string sequence, SoccerCore.SCSequenceType type = SoccerCore.SCSequenceType.PlayerGamePlay,
            SoccerCore.SCSequenceDifficulty difficulty = SoccerCore.SCSequenceDifficulty.NORMAL)
        {
            SoccerCore.LaunchSequence(new SoccerCore.SCSequenceConfig
            {
                sequenceType = type,
                sequenceJson = Data(sequence),
                playSequenceType = SCTypes.SequenceType.Attack,
                maxReplayTime = SCPublicParams.Instance.REPLAY_TIME,
                useTimeStop = true,
                drawShootZone = true,
                skipSlowmo = true,
                DifficultyMode = difficulty,
                PlayerSkills = new SoccerCore.SCPlayerSkills { Shoot = 1f, Effect = 1f, Freekicks = 1f, Anticipation = 1f, Speed = 1f },
                PlayerTeamPower = 50,
                EnemyTeamPower = 50,
                PlayerTeamNames = new string[0],
                OpponentTeamNames = new string[0],
                PlayerTeamNumbers = new int[0],
                OpponentTeamNumbers = new int[0],
                PlayerTeamAspectId = 1,
                EnemyTeamAspectId = 2,
            });
        }

        // The player's agent runs its action point, the shot freezes time; a swipe from the ball into the goal launches the ball along its curve into the goal.
        [Fact]
        public void SwipeFromBallIntoGoalScores()
        {
            Record(SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.BallGoal, SCEvents.SCEventTypes.BallOut);
            Launch("MatchShot.json");

            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 5f), string.Join("\n", m_errors));
            Agent shooter = SequenceMNG.Instance.PlayerAgent.GetComponent<Agent>();
            Assert.Equal(Agent.AgentStatus.SHOOTING, shooter.CurrentAgentStatus);

            Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(1.5f, 1f, 45.5f));

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.BallGoal), 6f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.BallGoal }, m_events);
            Assert.True(SequenceMNG.Instance.SequenceResultData.playerGoal);
            Assert.Equal(SwipeMode.Shoot, BallController.Instance.SwipeMode);
        }
    

        // A swipe just wide of the post: the ball flies past the goal into the out trigger and the sequence fails.
        [Fact]
        public void SwipeWideOfThePostGoesOut()
        {
            Record(SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.BallGoal, SCEvents.SCEventTypes.BallOut, SCEvents.SCEventTypes.PlaySequenceFailed);
            Launch("MatchShot.json");
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 5f), string.Join("\n", m_errors));

            Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(4.3f, 1f, 45.5f));

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.PlaySequenceFailed), 6f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.BallOut, SCEvents.SCEventTypes.PlaySequenceFailed }, m_events);
            Assert.False(SequenceMNG.Instance.SequenceResultData.playerGoal);
        }

        // A swipe that ends short of the shoot zone fails and the zone flashes; the next swipe still shoots.
        [Fact]
        public void SwipeShortOfTheShootZoneFailsAndTheNextOneShoots()
        {
            Record(SCEvents.SCEventTypes.BallSwipeFailed, SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.BallGoal);
            Launch("MatchShot.json");
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 5f), string.Join("\n", m_errors));
            Vector3 ball = BallController.Instance.CurrentBallPosition();

            Swipe(ball, ball + new Vector3(0f, 0f, 3f));
            Swipe(ball, new Vector3(1.5f, 1f, 45.5f));

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.BallGoal), 6f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.BallSwipeFailed, SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.BallGoal }, m_events);
        }

        // The goalkeeper reaches every shot on IMPOSSIBLE: it catches the ball before the line and the sequence fails.
        // He stands where the sequence puts him also where the device writes decimals with a comma.
        [Theory]
        [InlineData("en-US")]
        [InlineData("es-ES")]
        public void GoalkeeperCatchesAReachableShot(string culture)
        {
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo(culture);
            Record(SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.GoalkeeperCatch, SCEvents.SCEventTypes.BallGoal, SCEvents.SCEventTypes.PlaySequenceFailed);
            Launch("MatchShotKeeper.json", difficulty: SoccerCore.SCSequenceDifficulty.IMPOSSIBLE);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 5f), string.Join("\n", m_errors));
            Assert.Equal(44.5f, AIManager.Instance.EnemyGoalkeeper.transform.position.z, 1);

            Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(1.5f, 1f, 45.5f));

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.PlaySequenceFailed), 6f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.GoalkeeperCatch, SCEvents.SCEventTypes.PlaySequenceFailed }, m_events);
            Assert.True(AIManager.Instance.EnemyGoalkeeper.GoalKeeperBallOwner);
        }

        // In an autoplay sequence the trees play it out: the starter passes from its action point, the teammate the ball runs to
        // is chosen as chaser, intercepts and controls it, runs its own action point and shoots into the goal.
        [Fact]
        public void AgentsPassInterceptControlAndShoot()
        {
            Record(SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.AgentControl, SCEvents.SCEventTypes.BallGoal);
            Launch("MatchPass.json", SoccerCore.SCSequenceType.GoalCinematic);
            Assert.True(EngineLoop.RunUntil(() => SequenceMNG.Instance != null && SequenceMNG.Instance.AttackAgents != null && SequenceMNG.Instance.AttackAgents.Count == 2, 2f));
            Agent passer = SequenceMNG.Instance.AttackAgents[0].GetComponent<Agent>();
            Agent receiver = SequenceMNG.Instance.AttackAgents[1].GetComponent<Agent>();
            Vector3 receiverStart = receiver.transform.position;

            Assert.True(EngineLoop.RunUntil(() => receiver.IHaveTheBall, 8f), string.Join("\n", m_errors));
            Assert.Equal(receiver, AIManager.Instance.AgentWithBall);
            Assert.Equal(passer, receiver.WhoPassedMe);
            Assert.NotEqual(receiverStart, receiver.transform.position);

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.BallGoal), 8f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.AgentControl, SCEvents.SCEventTypes.BallLaunched, SCEvents.SCEventTypes.BallGoal }, m_events);
            Assert.Equal(receiver, AIManager.Instance.LastAgentWithBall);
        }
    

        // From the player's swipe: in level 1 a swipe from the ball onto the team-mate passes to him; he controls it, runs to his
        // action point and shoots, so time stops again for the player's swipe from his ball.
        [Fact]
        public void SwipeOntoTheTeamMatePassesToHim()
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(-1);
            TapLevelThenPlay(0);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 30f), string.Join("\n", m_errors));
            Agent hero = SequenceMNG.Instance.PlayerAgent.GetComponent<Agent>();
            Agent mate = SequenceMNG.Instance.AttackAgents[1].GetComponent<Agent>();

            Swipe(BallController.Instance.CurrentBallPosition(), mate.transform.position + new Vector3(0f, 0.5f, 0f));
            Assert.Equal(SwipeMode.Pass, BallController.Instance.SwipeMode);

            Assert.True(EngineLoop.RunUntil(() => mate.IHaveTheBall, 8f), string.Join("\n", m_errors));
            Assert.Equal(hero, mate.WhoPassedMe);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 10f), string.Join("\n", m_errors));
            Assert.Equal(mate, AIManager.Instance.AgentWithBall);
            Assert.Equal(Agent.AgentStatus.SHOOTING, mate.CurrentAgentStatus);
        }

        // In level 1 a low ball swiped into the defender: he controls it and clears it, which fails the play; the free retry
        // rewinds it to the hero's swipe.
        [Fact]
        public void BallSwipedIntoTheDefenderIsClearedAndThePlayFails()
        {
            SeedServer(energy: 16);
            BootWithLevelsCleared(-1);
            TapLevelThenPlay(0);
            Record(SCEvents.SCEventTypes.AgentControl, SCEvents.SCEventTypes.BallOut, SCEvents.SCEventTypes.PlaySequenceFailed);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 30f), string.Join("\n", m_errors));
            Agent hero = SequenceMNG.Instance.PlayerAgent.GetComponent<Agent>();
            Agent defender = SequenceMNG.Instance.DefenseAgents[0].GetComponent<Agent>();
            m_events.Clear();

            Swipe(BallController.Instance.CurrentBallPosition(), new Vector3(0f, 0f, 31f));

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.PlaySequenceFailed), 10f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.AgentControl, SCEvents.SCEventTypes.PlaySequenceFailed }, m_events);
            Assert.Equal(defender, AIManager.Instance.LastAgentWithBall);
            Assert.True(EngineLoop.RunUntil(WaitingForSwipe, 10f), string.Join("\n", m_errors));
            Assert.Equal(hero, AIManager.Instance.AgentWithBall);
        }

        // The first goalkeeper minigame is a tutorial: time stops while the long shot flies; a swipe onto the shot makes the keeper catch it.
        [Fact]
        public void GoalkeeperMinigameSwipeOnTheShotSaves()
        {
            Record(SCEvents.SCEventTypes.GoalkeeperMinigameTutorialCompleted, SCEvents.SCEventTypes.GoalkeeperCatch, SCEvents.SCEventTypes.BallGoal);
            Launch("MatchKeeper.json", SoccerCore.SCSequenceType.GoalkeeperSequence);
            MinigameGoalkeeper minigame = null;
            Assert.True(EngineLoop.RunUntil(() => (minigame = Object.FindObjectOfType<MinigameGoalkeeper>()) != null, 3f), string.Join("\n", m_errors));
            Assert.True(EngineLoop.RunUntil(() => Time.timeScale == 0f && minigame.Trail.enabled, 8f), string.Join("\n", m_errors));

            Vector3 shot = SequenceMNG.Instance.StartAgent.GetComponent<Agent>().CurrentActionPoint.AutoplayShootPoint.position;
            Swipe(shot + new Vector3(-1f, -0.8f, 0f), shot, minigame.MinigameCamera);

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.GoalkeeperCatch), 4f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.GoalkeeperMinigameTutorialCompleted, SCEvents.SCEventTypes.GoalkeeperCatch }, m_events);
            Assert.True(AIManager.Instance.EnemyGoalkeeper.GoalKeeperBallOwner);
            Assert.Equal(1, PlayerPrefs.GetInt("GOALKEEPER_MINIGAME_TUTORIAL"));
        }

        // In the tutorial a swipe away from the shot does not pass it: time stays stopped, the keeper does not move to save and the tutorial is not marked done.
        [Fact]
        public void GoalkeeperTutorialSwipeAwayKeepsWaiting()
        {
            Record(SCEvents.SCEventTypes.GoalkeeperMinigameTouchFinished, SCEvents.SCEventTypes.GoalkeeperMinigameTutorialCompleted, SCEvents.SCEventTypes.GoalkeeperCatch);
            Launch("MatchKeeper.json", SoccerCore.SCSequenceType.GoalkeeperSequence);
            MinigameGoalkeeper minigame = null;
            Assert.True(EngineLoop.RunUntil(() => (minigame = Object.FindObjectOfType<MinigameGoalkeeper>()) != null, 3f), string.Join("\n", m_errors));
            Assert.True(EngineLoop.RunUntil(() => Time.timeScale == 0f && minigame.Trail.enabled, 8f), string.Join("\n", m_errors));

            Swipe(new Vector3(-3f, 0.2f, 44.5f), new Vector3(-2.5f, 1.8f, 44.5f), minigame.MinigameCamera);
            EngineLoop.Run(1f);

            Assert.Equal(new[] { SCEvents.SCEventTypes.GoalkeeperMinigameTouchFinished }, m_events);
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(0, PlayerPrefs.GetInt("GOALKEEPER_MINIGAME_TUTORIAL"));
        }

        // The attacker runs into a tap-count fight at a control point; tapping faster than the defender keeps the ball.
        [Fact]
        public void FightMinigameWonByTapping()
        {
            Record(SCEvents.SCEventTypes.FightMinigameStarted, SCEvents.SCEventTypes.BallLost);
            Launch("MatchFight.json");
            Assert.True(EngineLoop.RunUntil(() => MinigameFightTapCount.Instance != null && MinigameFightTapCount.Instance.MinigameStarted, 6f), string.Join("\n", m_errors));
            Agent attacker = SequenceMNG.Instance.StartAgent.GetComponent<Agent>();
            Agent defender = SequenceMNG.Instance.DefenseAgents[0].GetComponent<Agent>();
            Text counter = Object.FindObjectOfType<SCCoreFightMiniGameTapCountGUI>().transform.Find("TapCounter").GetComponent<Text>();
            Assert.True(EngineLoop.RunUntil(() => counter.gameObject.activeSelf, 1f));

            string shownAfterTenTaps = null;
            for (int i = 0; i < 60 && MinigameFightTapCount.Instance != null; i++)
            {
                Input.SetMouse(Vector3.zero, true);
                EngineLoop.Frame();
                Input.SetMouse(Vector3.zero, false);
                EngineLoop.Run(2f / 60f);
                if (i == 9)
                    shownAfterTenTaps = counter.text;
            }
            EngineLoop.RunUntil(() => MinigameFightTapCount.Instance == null, 4f);

            Assert.Null(MinigameFightTapCount.Instance);
            Assert.DoesNotContain(SCEvents.SCEventTypes.BallLost, m_events);
            Assert.Contains(SCEvents.SCEventTypes.FightMinigameStarted, m_events);
            Assert.True(attacker.IHaveTheBall);
            Assert.True(defender.IsTackling);
            Assert.StartsWith("-", shownAfterTenTaps);
        }

        // Without taps the defender's taps win: the attacker loses the ball and the sequence fails.
        [Fact]
        public void FightMinigameLostWithoutTaps()
        {
            Record(SCEvents.SCEventTypes.BallLost, SCEvents.SCEventTypes.PlaySequenceFailed);
            Launch("MatchFight.json");
            Assert.True(EngineLoop.RunUntil(() => MinigameFightTapCount.Instance != null, 6f), string.Join("\n", m_errors));

            Assert.True(EngineLoop.RunUntil(() => m_events.Contains(SCEvents.SCEventTypes.PlaySequenceFailed), 8f), string.Join("\n", m_errors));
            Assert.Equal(new[] { SCEvents.SCEventTypes.BallLost, SCEvents.SCEventTypes.PlaySequenceFailed }, m_events);
        }
    }
}
