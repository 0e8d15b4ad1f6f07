/*
 * Runs one level of the match mode from launch to end. It loads the level asset, resolves both
 * teams and their kits, then steps through the level's sequence list, launching each entry either
 * as a core sequence or as a transition. LaunchLevel resets the per-launch state and subscribes
 * the core event handlers. LaunchNextSequence builds the config for the entry at m_sequenceIndex,
 * and EndSequence and OnBallGoal move that index forward or back depending on the outcome.
 * Challenge progress builds up in m_challenges across sequences and is saved by LevelEndRoutine,
 * which waits for both the outro callback and the server reply before raising OnLevelEnd.
 * EventsAndCoroutineCleanup has to mirror the subscriptions made in LaunchLevel and runs before
 * the level is left or retried.
 */
using System.Collections.Generic;
using System;
using Telvano.Debugging;
using Telvano.TelvanoCore.Quality;
using Telvano.SoccerCORE;
using static Telvano.SoccerCORE.SoccerCore;
using Telvano.SS.CameraSystem;
using UnityEngine;
using Telvano.SS.AI;

/// <summary>
/// Subclass of MatchCore that holds the state of the one level being played. The static Instance
/// casts the shared MatchCore singleton to this type.
/// </summary>
public class LevelManager : MatchCore
{
    /// <summary>
    /// Kit choice for both sides of a match, filled by GetTeamClothesConfiguration. The friend
    /// fields describe the player's team and the enemy fields describe the opponent.
    /// </summary>
    public struct ClothesData
    {
        public SCTypes.TipoEquipacion friendClothesType;
        public Color friendShirtColor1;
        public Color friendShirtColor2;
        public Color friendPantsColor;
        public SCTypes.TipoEquipacion enemyClothesType;
        public Color enemyShirtColor1;
        public Color enemyShirtColor2;
        public Color enemyPantsColor;
    }

    /// <summary>
    /// Position in m_currentLevelData.Sequences of the entry being played. LaunchNextSequence moves
    /// it forward past entries that have no sequence asset. EndSequence increments it after a goal
    /// and sets it back to m_firstGameplaySequenceIndex after a miss.
    /// </summary>
    private int m_sequenceIndex;
    /// <summary>
    /// Sequence count cached by LaunchLevel. EndSequence and EndIntro compare m_sequenceIndex
    /// against it to decide whether another entry remains.
    /// </summary>
    private int m_sequenceAmount;
    /// <summary>
    /// Level asset of the current launch. It is also the cache that GetLevel returns when asked
    /// again for m_launchedLevel.
    /// </summary>
    private Level m_currentLevelData;
    /// <summary>
    /// Rolled again at every retry window in OnRetryTimeStart and exposed through IsFreeRetry.
    /// DebugSetFreeRerty overrides it only until the next roll.
    /// </summary>
    private bool m_freeRetry = false;
    /// <summary>
    /// Training tallies. Both are set to zero whenever LaunchNextSequence configures a training
    /// sequence.
    /// </summary>
    private int m_trainingTry;
    private int m_trainingHits;
    /// <summary>
    /// Index of the earliest PlayerGamePlay entry reached so far. LaunchLevel sets it to
    /// int.MaxValue, so the first such entry found by LaunchNextSequence is smaller and replaces
    /// it. A failed attempt restarts from this index.
    /// </summary>
    private int m_firstGameplaySequenceIndex;
    /// <summary>
    /// Attacker actions counted in the current sequence by OnBallReadyToLaunch, reset to zero by
    /// OnSequenceLoaded. IsFirstLevelShoot, IsFirstSequenceAction and the tutorial landmark checks
    /// all read it.
    /// </summary>
    private int m_sequenceActionsCount = 0;
    /// <summary>
    /// Set by RetryGoalkeeperDifficulty so that the next ball-ready event after a retry does not
    /// add to m_sequenceActionsCount. OnBallReadyToLaunch clears it after skipping exactly one
    /// increment.
    /// </summary>
    private bool m_ignoreNextActionCountIncrement;
    /// <summary>
    /// Per-challenge success for this launch, with three slots matching Challenge1 to Challenge3.
    /// During a launch slots only ever turn true; LaunchLevel allocates a fresh all-false array.
    /// </summary>
    private bool[] m_challenges;
    /// <summary>
    /// Goals counted toward the counted challenge types, one slot per challenge.
    /// CheckChallengeCompleted compares each slot with ChallengeValue, and LaunchLevel zeroes all
    /// of them again.
    /// </summary>
    private int[] m_challengesCounter = new int[] { 0, 0, 0 };
    /// <summary>
    /// Challenges already saved as completed before this attempt. It is read from progress data at
    /// launch and again at each unlocked retry start, and SaveClearedChallenges uses it to tell new
    /// stars from old ones.
    /// </summary>
    private bool[] m_alreadyCompletedChallenges;

    /// <summary>
    /// Set by EndOutro. LevelEndRoutine clears it before launching the outro and then polls it
    /// every frame.
    /// </summary>
    private bool m_outroFinished = false;
    /// <summary>
    /// Set when autoplay is skipped and reset when a goal cinematic is launched. When it is set,
    /// LevelEndRoutine replaces its two-second wait with a single frame.
    /// </summary>
    private bool m_autoplaySkipped = false;

    //counters for ftue
    private int m_retryCount = 0;

    /// <summary>
    /// Result of the last FinishLevel call, or an empty response when that call failed while still
    /// logged in.
    /// </summary>
    public PlayfabManager.SSHFinishLevelResponse LastLevelPlayfabResponse;

    //logs
    private int m_launchedLevel = -1;

    #region static getters

    /// <summary>
    /// The property is a plain cast of the MatchCore singleton. It throws InvalidCastException when
    /// that instance is a different MatchCore subtype, and it returns null when the instance is
    /// null.
    /// </summary>
    public static LevelManager Instance
    {
        get { return (LevelManager)MatchCore.Instance; }
    }

    public Level LastLaunchedLevel
    {
        get
        {
            return m_currentLevelData;
        }
    }

    public int LastLaunchedLevelIndex
    {
        get
        {
            return m_launchedLevel;
        }
    }

    #endregion

    #region public methods
    /// <summary>
    /// Splits TeamsString on " vs " into home and away names and fills PlayerTeam and OpponentTeam
    /// from TeamsData, with Visitor deciding which side is the player's. A side named exactly
    /// PlayerTeam resolves to the team saved in progress data for this level. Other names have
    /// asterisks trimmed from both ends first, so "PlayerTeam vs *Rivals" on a home level gives the
    /// saved team against Rivals. The PlayerTeam test runs on the untrimmed name. A string without
    /// " vs " makes the [1] index throw. Training levels only set PlayerTeam.
    /// </summary>
    public void InitTeams(Level level, int levelIndex)
    {
        if (!level.IsTraining)
        {
            string teamsString = level.TeamsString;

            string homeTeam = teamsString.Split(new string[] { " vs " }, StringSplitOptions.None)[0];
            string awayTeam = teamsString.Split(new string[] { " vs " }, StringSplitOptions.None)[1];

            if (!level.Visitor)
            {
                level.OpponentTeam = TeamsData.GetTeamData(awayTeam.Trim('*'));
                // On a home level the player is the left-hand name; the right-hand name is always
                // the opponent.
                if (homeTeam == "PlayerTeam")
                    level.PlayerTeam = TeamsData.GetTeamData(SSHProgressData.Instance.GetPlayerTeam(levelIndex));
                else
                    level.PlayerTeam = TeamsData.GetTeamData(homeTeam.Trim('*'));
            }
            else
            {
                level.OpponentTeam = TeamsData.GetTeamData(homeTeam.Trim('*'));
                // On a visitor level the roles swap: the left-hand name is the opponent and the
                // right-hand name is the player's side.
                if (awayTeam == "PlayerTeam")
                    level.PlayerTeam = TeamsData.GetTeamData(SSHProgressData.Instance.GetPlayerTeam(levelIndex));
                else
                    level.PlayerTeam = TeamsData.GetTeamData(awayTeam.Trim('*'));
            }
        }
        else
        {
            level.PlayerTeam = TeamsData.GetTeamData(SSHProgressData.Instance.GetPlayerTeam(levelIndex));
        }
    }

    /// <summary>
    /// Reuses m_currentLevelData only when levelIndex is the launched level and data is cached.
    /// Otherwise it loads the asset named after the one-based index padded to three digits, so
    /// index 4 loads Level005. The team fields are cleared before InitTeams, so teams from an
    /// earlier resolve are not kept. If the asset is missing, Resources.Load returns null and the
    /// next line throws.
    /// </summary>
    public Level GetLevel(int levelIndex)
    {
        if (levelIndex != m_launchedLevel || m_currentLevelData == null)
        {

            Level currentLevelData = null;

            currentLevelData = Resources.Load<Level>("Level" + (levelIndex + 1).ToString("000"));

            currentLevelData.PlayerTeam = currentLevelData.OpponentTeam = null;
            InitTeams(currentLevelData, levelIndex);

            return currentLevelData;
        }
        else
        {
            return m_currentLevelData;
        }
    }

    /// <summary>
    /// Lanza el nivel
    /// </summary>
    public void LaunchLevel(int level)
    {
        // GetLevel runs before m_launchedLevel is updated. Relaunching the same level therefore
        // reuses the cached asset, while a different index loads a fresh one.
        m_currentLevelData = GetLevel(level);
        m_launchedLevel = level;
        // Passes true for home levels and false when the player is the visiting side.
        InitNewMatch(!m_currentLevelData.Visitor);
        m_sequenceIndex = 0;
        m_retryCount = 0;
        m_challenges = new bool[3];
        m_challengesCounter = new int[3];
        // Snapshot of saved challenge completion, taken before play so that stars earned in this
        // run can be told apart when saving.
        m_alreadyCompletedChallenges = new bool[] { SSHProgressData.Instance.IsLevelChallengeCompleted(level, 0), SSHProgressData.Instance.IsLevelChallengeCompleted(level, 1), SSHProgressData.Instance.IsLevelChallengeCompleted(level, 2) };
        m_sequenceAmount = m_currentLevelData.Sequences.Count;
        m_firstGameplaySequenceIndex = int.MaxValue;

        // Training levels start their first entry at once. Matches first play the StartMatch
        // transition, whose EndIntro callback launches entry 0.
        if (m_currentLevelData.IsTraining)
        {
            LaunchNextSequence();
        }
        else
        {
            LaunchTransition(SCTransitionType.StartMatch);            
        }

        // Cambiamos la calidad del juego para que se adapte a la matcha
        QualitySystem.Instance.SetMode(Mode.InGame);

        // Suscribimos eventos
        SCEvents.Subscribe(SCEvents.SCEventTypes.ReplayTimeStart, OnRetryTimeStart);
        // Every handler subscribed from here to the end of this block is removed again by
        // EventsAndCoroutineCleanup; adding one here means adding its removal there.
        SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, OnBallGoal);
        SCEvents.Subscribe(SCEvents.SCEventTypes.MatchLoadingFinished, OnMatchLoadingFinished);
        SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceLoaded, OnSequenceLoaded);
        SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, OnBallReadyToLaunch);        
        SCEvents.Subscribe(SCEvents.SCEventTypes.MatchStart, OnMatchStart);
        SCEvents.Subscribe(SCEvents.SCEventTypes.AutoplaySkip, OnAutoplaySkip);
        SCEvents.Subscribe(SCEvents.SCEventTypes.RetryRewindFinished, OnRetryRewindFinished);

        // Training handlers are added only for training levels. The cleanup clears three of these
        // events wholesale and unsubscribes TrainingBallLaunch individually.
        if (m_currentLevelData.IsTraining)
        {
            SCEvents.Subscribe(SCEvents.SCEventTypes.TrainingLaunched, () => { TrainingMultiTargetHelper.Instance.Init(); }, true);
            SCEvents.Subscribe(SCEvents.SCEventTypes.TrainingVictory, OnTrainingVictory, true);
            SCEvents.Subscribe(SCEvents.SCEventTypes.TrainingFail, OnTrainingFail, true);
            SCEvents.Subscribe(SCEvents.SCEventTypes.TrainingBallLaunch, OnTrainingBallLaunch, false);
        }

        SSHFlow.LogFlags();

        // The analytics start event is sent on every launch, including relaunches made through
        // RetryLevel.
        Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionStarted);
    }

    /// <summary>
    /// Leaves the level for the menu. Handlers and coroutines are removed first so that no level
    /// callback fires while the menu loads.
    /// </summary>
    public void EndLevel(bool cleared)
    {
        // Limpieza de COROUTINAS y EVENTOS!
        EventsAndCoroutineCleanup();

        // Cambiamos la calidad del juego para que se adapte al menú
        QualitySystem.Instance.SetMode(Mode.Cinematic);

        SSHMenu.Instance.LoadMenu(false, false);
    }

    /// <summary>
    /// Marks the level cleared, tears down the current run and reloads through the menu loader. The
    /// one-off MatchLoadingFinished subscription then calls Relaunch once loading ends.
    /// </summary>
    public void RetryLevel()
    {
        SSHProgressData.Instance.SetLevelCleared(m_launchedLevel);

        // Limpieza de COROUTINAS y EVENTOS!
        EventsAndCoroutineCleanup();

        // Added after the cleanup so that it survives it. Relaunch reads m_launchedLevel, which
        // the cleanup leaves unchanged.
        SCEvents.Subscribe(SCEvents.SCEventTypes.MatchLoadingFinished, Relaunch, true);
        SSHMenu.Instance.LoadMenu(true, true);
    }

    /// <summary>
    /// Devuelve el nivelo actualmente cargado (útil para editar datos de juego por test o analytics)
    /// </summary>
    /// <returns></returns>
    public int GetLaunchedLevelIndex()
    {
        return m_launchedLevel;
    }

    /// <summary>
    /// Also stores the minute in the inherited Minute property. It reads
    /// Sequences[m_sequenceIndex], so the index must lie inside the list.
    /// </summary>
    public int GetCurrentMinute()
    {
        if (m_currentLevelData == null)
            return 0;

        Minute = m_currentLevelData.Sequences[m_sequenceIndex].minute;
        return Minute;
    }

    /// <summary>
    /// Decided by the type of the first sequence, not by Level.IsTraining: a level whose first
    /// entry is TrainingGamePlay counts as training here.
    /// </summary>
    public bool IsCurrentLevelTraining()
    {
        if (m_currentLevelData == null)
            return false;

        return m_currentLevelData.Sequences[0].sequenceType == SCSequenceType.TrainingGamePlay;
    }

    /// <summary>
    /// Returns true for goal cinematics and goalkeeper sequences. An index at or past the end reads
    /// the entry before it, so index Count checks Count-1. A negative index reads the entry after
    /// it, so -1 checks entry 0.
    /// </summary>
    public bool IsCurrentSequenceGoalCinematic()
    {
        if (m_currentLevelData == null)
            return false;

        if (m_sequenceIndex >= m_currentLevelData.Sequences.Count)
        {
            Debugger.Log("HIGHLIGHTS", "<color=red>comprobar cinematica: indice fuera de rango A</color> ");
            Level.LevelSequence seq = m_currentLevelData.Sequences[m_sequenceIndex - 1];
            return seq.sequenceType is SCSequenceType.GoalCinematic or SCSequenceType.GoalkeeperSequence;
        }



        if (m_sequenceIndex < 0)
        {
            Debugger.Log("HIGHLIGHTS", "<color=red>comprobar cinematica: indice fuera de rango B</color> ");
            Level.LevelSequence seq = m_currentLevelData.Sequences[m_sequenceIndex + 1];
            return seq.sequenceType is SCSequenceType.GoalCinematic or SCSequenceType.GoalkeeperSequence;
        }
        else
            return m_currentLevelData.Sequences[m_sequenceIndex].sequenceType is SCSequenceType.GoalCinematic or SCSequenceType.GoalkeeperSequence;
    }

    /// <summary>
    /// True only during the first gameplay sequence and before its second action. With
    /// m_firstGameplaySequenceIndex at 2, index 2 with one action counted gives true, while index 3
    /// gives false whatever the count. OnRetryTimeStart uses this to cancel the retry on that first
    /// shot.
    /// </summary>
    public bool IsFirstLevelShoot()
    {
        bool firstSequence = m_sequenceIndex == m_firstGameplaySequenceIndex;
        bool firstAction = m_sequenceActionsCount < 2;
        Debugger.Log("HIGHLIGHTS", "<color=yellow>IsFirstLevelShoot " + m_sequenceIndex + ", acciones:" + m_sequenceActionsCount + "</color>");
        if (firstSequence == false)
            return false;

        return firstAction;
    }

    /// <summary>
    /// True before OnBallReadyToLaunch has counted any action in the current sequence.
    /// </summary>
    public bool IsFirstSequenceAction()
    {
        Debugger.Log("HIGHLIGHTS", "IsFirstSequenceAction " + m_sequenceActionsCount);
        return m_sequenceActionsCount == 0;
    }

    public bool IsFreeRetry()
    {
        return m_freeRetry;
    }

    /// <summary>
    /// Builds the localized text for one challenge of any level, loading the level through GetLevel
    /// when it is not the launched one. Indexes 0 and 1 pick the first two challenges; every other
    /// value picks the third. Counted types use the singular key when the value is 1 and otherwise
    /// the plural key with $value replaced, so a hero-goal value of 3 gives K_HeroGoal2 with 3
    /// filled in. Unknown types give an empty string.
    /// </summary>
    public string GetLevelChallengeDescription(int levelIndex, int challengeIndex)
    {
        Level level = GetLevel(levelIndex);
        Level.Challenge challenge;

        if (challengeIndex == 0)
            challenge = level.Challenge1;
        else if (challengeIndex == 1)
            challenge = level.Challenge2;
        else
            challenge = level.Challenge3;

        if (challenge.ChallengeType == Level.LevelChallenge.STANDARD_GOALS)
        {
            // STANDARD_GOALS takes its number from the level's player goals rather than from
            // ChallengeValue.
            int goals = level.GetPlayerGoals;
            if (goals == 1)
                return Localization.Get("K_StandardGoals1");
            else
                return Localization.Get("K_StandardGoals2").Replace("$value", goals.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.HERO_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_HeroGoal1");
            else
                return Localization.Get("K_HeroGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.HERO_ASSIST)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_HeroAssist1");
            else
                return Localization.Get("K_HeroAssist2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.TOP_CORNER_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_TopCornerGoal1");
            else
                return Localization.Get("K_TopCornerGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.BOTTOM_CORNER_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_BottomCornerGoal1");
            else
                return Localization.Get("K_BottomCornerGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.OFF_THE_WOODWORK)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_OffTheWoodwork1");
            else
                return Localization.Get("K_OffTheWoodwork2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.HEADER_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_HeaderGoal1");
            else
                return Localization.Get("K_HeaderGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.GREATER_DISTANCE_GOAL)
        {
            // Distance and pass challenges have a single key that always receives the value, even
            // when the value is 1.
            return Localization.Get("K_GreaterDistanceGoal").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.LESS_DISTANCE_GOAL)
        {
            return Localization.Get("K_LessDistanceGoal").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.FREEKICK_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_FreeKickGoal1");
            else
                return Localization.Get("K_FreeKickGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.PENALTY_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_PenaltyGoal1");
            else
                return Localization.Get("K_PenaltyGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.SCISSORKICK_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_ScissorKickGoal1");
            else
                return Localization.Get("K_ScissorKickGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.VOLLEY_GOAL)
        {
            if (challenge.ChallengeValue == 1)
                return Localization.Get("K_VolleyGoal1");
            else
                return Localization.Get("K_VolleyGoal2").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.MORE_PASSES)
        {
            return Localization.Get("K_MorePasses").Replace("$value", challenge.ChallengeValue.ToString());
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.LESS_PASSES)
        {
            return Localization.Get("K_LessPasses").Replace("$value", challenge.ChallengeValue.ToString());
        }

        return string.Empty;
    }

    /// <summary>
    /// The home side keeps its main kit. The other side gets the first option whose first shirt
    /// colour is not similar to the home side's first shirt colour: its alternate kit, then its
    /// main kit, then all white, then all black. On a home level the player is home; on a visitor
    /// level the opponent is home and the player's kit is chosen. For example, a home player in
    /// white against an opponent whose alternate and main shirts are both white-like gets the
    /// opponent in black.
    /// </summary>
    public ClothesData GetTeamClothesConfiguration()
    {
        ClothesData coloresCamisetas = new ClothesData();

        // Configuramos los colores para que no queden clones y que siempre queden bien.
        if (!m_currentLevelData.Visitor)
        {
            coloresCamisetas.friendClothesType = m_currentLevelData.PlayerTeam.ClothesType;
            coloresCamisetas.friendPantsColor = m_currentLevelData.PlayerTeam.PantsColor;
            coloresCamisetas.friendShirtColor1 = m_currentLevelData.PlayerTeam.ShirtColor1;
            coloresCamisetas.friendShirtColor2 = m_currentLevelData.PlayerTeam.ShirtColor2;

            // Each test compares first shirt colours only, so second shirt and pants colours never
            // affect which option is chosen.
            if (
                !TeamsData.AreColorSimilar(m_currentLevelData.PlayerTeam.ShirtColor1, m_currentLevelData.OpponentTeam.AltShirtColor1)
                )
            {
                coloresCamisetas.enemyClothesType = m_currentLevelData.OpponentTeam.AltClothesType;
                coloresCamisetas.enemyPantsColor = m_currentLevelData.OpponentTeam.AltPantsColor;
                coloresCamisetas.enemyShirtColor1 = m_currentLevelData.OpponentTeam.AltShirtColor1;
                coloresCamisetas.enemyShirtColor2 = m_currentLevelData.OpponentTeam.AltShirtColor2;
            }
            else if (
                    !TeamsData.AreColorSimilar(m_currentLevelData.PlayerTeam.ShirtColor1, m_currentLevelData.OpponentTeam.ShirtColor1)
                    )
            {
                coloresCamisetas.enemyClothesType = m_currentLevelData.OpponentTeam.ClothesType;
                coloresCamisetas.enemyPantsColor = m_currentLevelData.OpponentTeam.PantsColor;
                coloresCamisetas.enemyShirtColor1 = m_currentLevelData.OpponentTeam.ShirtColor1;
                coloresCamisetas.enemyShirtColor2 = m_currentLevelData.OpponentTeam.ShirtColor2;

            }
            else if (
                    !TeamsData.AreColorSimilar(m_currentLevelData.PlayerTeam.ShirtColor1, Color.white)
                    )
            {
                // The white and black fallbacks keep the alternate kit's clothes type and override
                // only its colours.
                coloresCamisetas.enemyClothesType = m_currentLevelData.OpponentTeam.AltClothesType;
                coloresCamisetas.enemyPantsColor = Color.white;
                coloresCamisetas.enemyShirtColor1 = Color.white;
                coloresCamisetas.enemyShirtColor2 = Color.white;
            }
            else
            {
                // Si no se ha asignado nada es por que o huma una camiseta blanca o una de otro color diferente a los dos anteriores con lo que le ponemos la secundaria negra para evitar clones.
                coloresCamisetas.enemyClothesType = m_currentLevelData.OpponentTeam.AltClothesType;
                coloresCamisetas.enemyPantsColor = Color.black;
                coloresCamisetas.enemyShirtColor1 = Color.black;
                coloresCamisetas.enemyShirtColor2 = Color.black;
            }
        }
        else
        {
            coloresCamisetas.enemyClothesType = m_currentLevelData.OpponentTeam.ClothesType;
            coloresCamisetas.enemyPantsColor = m_currentLevelData.OpponentTeam.PantsColor;
            coloresCamisetas.enemyShirtColor1 = m_currentLevelData.OpponentTeam.ShirtColor1;
            coloresCamisetas.enemyShirtColor2 = m_currentLevelData.OpponentTeam.ShirtColor2;


            if (
                !TeamsData.AreColorSimilar(m_currentLevelData.OpponentTeam.ShirtColor1, m_currentLevelData.PlayerTeam.AltShirtColor1)
                )
            {
                coloresCamisetas.friendClothesType = m_currentLevelData.PlayerTeam.AltClothesType;
                coloresCamisetas.friendPantsColor = m_currentLevelData.PlayerTeam.AltPantsColor;
                coloresCamisetas.friendShirtColor1 = m_currentLevelData.PlayerTeam.AltShirtColor1;
                coloresCamisetas.friendShirtColor2 = m_currentLevelData.PlayerTeam.AltShirtColor2;
            }
            else if (
                    !TeamsData.AreColorSimilar(m_currentLevelData.OpponentTeam.ShirtColor1, m_currentLevelData.PlayerTeam.ShirtColor1)
                    )
            {
                coloresCamisetas.friendClothesType = m_currentLevelData.PlayerTeam.ClothesType;
                coloresCamisetas.friendPantsColor = m_currentLevelData.PlayerTeam.PantsColor;
                coloresCamisetas.friendShirtColor1 = m_currentLevelData.PlayerTeam.ShirtColor1;
                coloresCamisetas.friendShirtColor2 = m_currentLevelData.PlayerTeam.ShirtColor2;
            }
            else if (
                    !TeamsData.AreColorSimilar(m_currentLevelData.OpponentTeam.ShirtColor1, Color.white)
                    )
            {
                coloresCamisetas.friendClothesType = m_currentLevelData.PlayerTeam.AltClothesType;
                coloresCamisetas.friendPantsColor = Color.white;
                coloresCamisetas.friendShirtColor1 = Color.white;
                coloresCamisetas.friendShirtColor2 = Color.white;
            }
            else
            {
                // Si no se ha asignado nada es por que o huma una camiseta blanca o una de otro color diferente a los dos anteriores con lo que le ponemos la secundaria negra para evitar clones.
                coloresCamisetas.friendClothesType = m_currentLevelData.PlayerTeam.AltClothesType;
                coloresCamisetas.friendPantsColor = Color.black;
                coloresCamisetas.friendShirtColor1 = Color.black;
                coloresCamisetas.friendShirtColor2 = Color.black;
            }
        }

        return coloresCamisetas;
    }

    /// <summary>
    /// Fills the analytics parameters for the current play. playSequence counts PlayerGamePlay
    /// entries from 0 up to and including m_sequenceIndex. For a PlayerGamePlay entry the name
    /// combines the one-based level with that count, so launched level 2 with count 3 gives
    /// Level_03_03; other entries use the last loaded sequence asset name. EndSequence calls it
    /// before advancing the index, so the data describes the finished play.
    /// </summary>
    public void SetCurrentJugadaParameters(string playOutcome)
    {
        int famousPlaysCounter = 0;
        Level.LevelSequence sequence;
        for (int i = 0; i <= m_sequenceIndex; i++)
        {
            sequence = m_currentLevelData.Sequences[i];
            if (sequence.sequenceType == SCSequenceType.PlayerGamePlay)
                famousPlaysCounter++;
        }

        bool isPlayerGamePlay;
        Level.LevelSequence currentSequence = m_currentLevelData.Sequences[m_sequenceIndex];
        isPlayerGamePlay = currentSequence.sequenceType == SCSequenceType.PlayerGamePlay;

        string playName = ("Level_" + (1 + m_launchedLevel).ToString("00") + "_" + famousPlaysCounter.ToString("00"));

        DeltaDnaData.CurrentJugadaParameters.playSequence = famousPlaysCounter;
        DeltaDnaData.CurrentJugadaParameters.playName = isPlayerGamePlay ? playName : SequenceMNG.LastLoadedSequenceName;
        DeltaDnaData.CurrentJugadaParameters.playRetry = m_retryCount;
        DeltaDnaData.CurrentJugadaParameters.playOutcome = playOutcome;
    }

    /// <summary>
    /// Forces the current sequence to end. The time scale returns to 1 and a goal event is sent for
    /// the player's side. On success at the last index the level end is signalled directly;
    /// otherwise the sequence result's playerGoal is set from success and the sequence manager is
    /// told to end the sequence.
    /// </summary>
    public void DebugEndSequence(bool success)
    {
        if (SequenceMNG.Instance == null) return;
        Time.timeScale = 1;

        if (!m_currentLevelData.Visitor)
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnGoalLocal);
        else
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnGoalVisitor);


        if (success && m_sequenceIndex >= m_sequenceAmount - 1) // NIVEL CONSEGUIDO
        {
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnLevelEnd);
        }
        else
        {
            SequenceMNG.Instance.SequenceResultData.playerGoal = success;
            SequenceMNG.Instance.EndSequence(false);
        }
    }

    /// <summary>
    /// Stops the running sequence, saves the level as cleared with the given star count and returns
    /// to the menu. It skips the challenge and analytics steps of LevelEndRoutine.
    /// </summary>
    public void DebugEndLevel(int stars)
    {
        if (SequenceMNG.Instance == null) return;
        SoccerCore.StopSequence();
        SSHProgressData.Instance.SetLevelCleared(GetLaunchedLevelIndex());
        SSHProgressData.Instance.DebugForceSetLevelStars(GetLaunchedLevelIndex(), stars);
        SSHMenu.Instance.LoadMenu(false, false);
    }

    public void DebugSetFreeRerty(bool isFree = true)
    {
        m_freeRetry = isFree;
    }

    /// <summary>
    /// Instantiates the progression-mark prefab under parent and returns its ProgressMark
    /// component.
    /// </summary>
    public ProgressMark CreateProgressMark(Transform parent)
    {
        return (UnityEngine.Object.Instantiate(AssetReferences.Instance.ProgressionMark, parent) as GameObject).GetComponent<ProgressMark>();
    }
    #endregion

    /// <summary>
    /// Lanza la siguiente secuencia del nivel, saltando las que no tienen archivo de secuencia
    /// </summary>
    private void LaunchNextSequence()
    {
        // Skips entries that are neither an interlude nor carry a sequence asset. When the last
        // entry is also missing, the method returns without launching anything and leaves
        // m_sequenceIndex on that entry.
        while (m_currentLevelData.Sequences[m_sequenceIndex].sequenceType != SCSequenceType.Interlude &&
            m_currentLevelData.Sequences[m_sequenceIndex].sequence == null)
        {
            Debugger.Log("HIGHLIGHTS", "<color=red>NO SE HA ENCONTRADO UN ARCHIVO DE SECUENCIA " +
                                                    "nivel:"+ (m_launchedLevel + 1) + 
                                                    " seq:" + (m_sequenceIndex + 1) + "</color>");
            if (m_sequenceIndex == m_currentLevelData.Sequences.Count - 1)
            {
                return;
            }
            m_sequenceIndex++;
        }

        // Non-interlude entries launch as core sequences with a full config. Interludes launch as
        // transitions whose end callback is EndIntro.
        if (m_currentLevelData.Sequences[m_sequenceIndex].sequenceType != SCSequenceType.Interlude)
        {
            // Si es la primera secuencia de juego
            if (m_currentLevelData.Sequences[m_sequenceIndex].sequenceType == Telvano.SoccerCORE.SoccerCore.SCSequenceType.PlayerGamePlay &&
                m_sequenceIndex < m_firstGameplaySequenceIndex)
            {
                m_firstGameplaySequenceIndex = m_sequenceIndex;
            }

            // Averiguamos si es la última secuencia o no ya que el IsLastMatchSequence se ajusta con respecto a eso.
            if (m_sequenceIndex == m_currentLevelData.Sequences.Count - 1)
            {
                IsLastMatchSequence = true;
            }
            else
            {
                IsLastMatchSequence = false;
            }

            SequenceMNG.LastLoadedSequenceName = m_currentLevelData.Sequences[m_sequenceIndex].sequence.name;
            // Lanzar siguiente secuencia
            SCSequenceConfig config = new SCSequenceConfig();
            config.sequenceJson = m_currentLevelData.Sequences[m_sequenceIndex].sequence.text;
            config.sequenceType = m_currentLevelData.Sequences[m_sequenceIndex].sequenceType;
            config.playSequenceType = SCTypes.SequenceType.Attack;
            config.maxReplayTime = SCPublicParams.Instance.REPLAY_TIME;
            config.PlayerAgentAspect = null; // Esto no hace nada en el apartado de juego

            // Time stop is off for levels whose first sequence is training play.
            config.useTimeStop = !IsCurrentLevelTraining();
            config.ReplayEnabled = true;

            config.drawShootZone = true;
            config.skipSlowmo = true;

            config.PlayerSkills = new SoccerCore.SCPlayerSkills
            {
                Speed = m_currentLevelData.PlayerSpeed,
                Shoot = m_currentLevelData.PlayerShoot,
                Freekicks = m_currentLevelData.PlayerFreekicks,
                Effect = m_currentLevelData.PlayerEffect,
                Anticipation = m_currentLevelData.PlayerAnticipation
            };

            // Strength maps to power as WEAK 25, AVERAGE 50 and any other value 100. The opponent
            // below uses the same mapping.
            if (m_currentLevelData.PlayerTeamStrength == Level.TeamStrength.WEAK)
                config.PlayerTeamPower = 25;
            else if (m_currentLevelData.PlayerTeamStrength == Level.TeamStrength.AVERAGE)
                config.PlayerTeamPower = 50;
            else
                config.PlayerTeamPower = 100;

            if (m_currentLevelData.OpponentTeamStrength == Level.TeamStrength.WEAK)
                config.EnemyTeamPower = 25;
            else if (m_currentLevelData.OpponentTeamStrength == Level.TeamStrength.AVERAGE)
                config.EnemyTeamPower = 50;
            else
                config.EnemyTeamPower = 100;

            // Match levels get the kit choice, names and numbers for both teams, and shields.
            // Training gets a fixed training setup instead.
            if (!m_currentLevelData.IsTraining)
            {
                ClothesData clothesData = GetTeamClothesConfiguration();

                // Configuracion camiseta
                config.friendClothesType = clothesData.friendClothesType;
                config.friendShirtColor1 = clothesData.friendShirtColor1;
                config.friendShirtColor2 = clothesData.friendShirtColor2;
                config.friendPantsColor = clothesData.friendPantsColor;

                config.enemyClothesType = clothesData.enemyClothesType;
                config.enemyShirtColor1 = clothesData.enemyShirtColor1;
                config.enemyShirtColor2 = clothesData.enemyShirtColor2;
                config.enemyPantsColor = clothesData.enemyPantsColor;

                // Configuracion nombres y dorsales
                NamesAndNumbers.NamesAndNumbersData namesAndNumbersData = NamesAndNumbers.GetNamesAndNumbers(m_currentLevelData.PlayerTeam.Name, m_currentLevelData.OpponentTeam.Name);

                config.PlayerTeamNames = namesAndNumbersData.TeamANames;
                config.OpponentTeamNames = namesAndNumbersData.TeamBNames;
                config.PlayerTeamNumbers = namesAndNumbersData.TeamANumbers;
                config.OpponentTeamNumbers = namesAndNumbersData.TeamBNumbers;

                // Configuracion shield
                config.PlayerTeamAspectId = 1;
                config.EnemyTeamAspectId = 2;

                // Shield ids are the lengths of the team names, so a six-character name gives
                // shield 6.
                int playerTeamShield = m_currentLevelData.PlayerTeam.Name.Length;
                int opponentTeamShield = m_currentLevelData.OpponentTeam.Name.Length;

                config.SetShields(playerTeamShield, opponentTeamShield, true);
            }
            else
            {
                // Training uses empty rosters, aspect id 0 and the training kit type with replay
                // turned off. The training tallies restart at zero here.
                config.PlayerTeamNames = new string[0];
                config.OpponentTeamNames = new string[0];
                config.PlayerTeamNumbers = new int[0];
                config.OpponentTeamNumbers = new int[0];
                config.PlayerTeamAspectId = 0;
                config.EnemyTeamAspectId = 0;
                config.friendClothesType = SCTypes.TipoEquipacion.Entrenamiento;
                config.friendPantsColor = Color.black;
                config.friendShirtColor1 = Color.white;
                // The second shirt colour is parsed from an HTML hex string straight into the
                // config field.
                ColorUtility.TryParseHtmlString("#FF8B01FF", out config.friendShirtColor2);
                config.ReplayEnabled = false;
                m_trainingTry = 0;
                m_trainingHits = 0;
            }

            // Petición de color algo oscuro para el portero
            if (config.sequenceType == SoccerCore.SCSequenceType.GoalCinematic)
                config.goalKeeperColor = m_currentLevelData.PlayerTeam.GoalkeeperShirtColor1;
            else if (config.sequenceType == SoccerCore.SCSequenceType.TrainingGamePlay)
                config.goalKeeperColor = TeamsData.GetTeamData("Goalkeeper").GoalkeeperShirtColor1;
            else
                config.goalKeeperColor = m_currentLevelData.OpponentTeam.GoalkeeperShirtColor1;

            // Goal replays can be skipped on every entry except the last. unskippableGoalReplay is
            // set for all entries regardless.
            if (m_sequenceIndex < m_currentLevelData.Sequences.Count - 1)
            {
                config.skipGoalReplay = true;
            }
            config.unskippableGoalReplay = true;

            // Replaces the null set earlier with the saved player look.
            config.PlayerAgentAspect = SSHProgressData.Instance.PlayerLook;

            // Ends any celebration still showing from the previous goal before the next sequence
            // starts.
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnCelebrationEnd);
            // Goal cinematics start under the core fade, fade the camera in over half a second and
            // reset m_autoplaySkipped. Other match sequences turn the core fade off, and training
            // leaves it as it is.
            if (config.sequenceType == SoccerCore.SCSequenceType.GoalCinematic)
            {
                SSHFade.EnableCoreFade();
                SSCamera.Instance.FadeIn(0.5f);
                m_autoplaySkipped = false;
            }
            else if (!m_currentLevelData.IsTraining)
            {
                SSHFade.DisableCoreFade();
            }
            // EndSequence receives the result of this sequence.
            SoccerCore.LaunchSequence(config, EndSequence, SSHeroValues.MATCH_UI_SCENE_NAME);
        }
        else
        {
            // Lanzar transición
            SCTransitionConfig config = new SCTransitionConfig();
            // Interlude transitions reuse the team names and numbers but do no kit setup. EndIntro
            // runs when they finish.
            config.PlayerTeamAspectId = 1;
            config.EnemyTeamAspectId = 2;
            config.transitionType = m_currentLevelData.Sequences[m_sequenceIndex].transitionType;
            NamesAndNumbers.NamesAndNumbersData namesAndNumbersData = NamesAndNumbers.GetNamesAndNumbers(m_currentLevelData.PlayerTeam.Name, m_currentLevelData.OpponentTeam.Name);

            config.PlayerTeamNames = namesAndNumbersData.TeamANames;
            config.OpponentTeamNames = namesAndNumbersData.TeamBNames;
            config.PlayerTeamNumbers = namesAndNumbersData.TeamANumbers;
            config.OpponentTeamNumbers = namesAndNumbersData.TeamBNumbers;

            SSHFade.EnableCoreFade();
            SoccerCore.LaunchTransition(config, EndIntro);
        }

        Debugger.Log("MESSAGES", "<color=#ffffff>Secuencia " + (m_sequenceIndex + 1) + " de " + m_currentLevelData.Sequences.Count + " - " + SequenceMNG.LastLoadedSequenceName + "</color>");
    }

    /// <summary>
    /// Decides what follows a finished match sequence; training results are ignored here. A goal,
    /// or any goal cinematic or goalkeeper sequence, records challenge progress and analytics for
    /// the finished index, then moves to the next index and schedules it if one remains. With no
    /// next entry nothing is launched here, because LevelEndRoutine, started from OnBallGoal,
    /// handles the level end.
    /// </summary>
    private void EndSequence(SCSequenceResult result)
    {
        if (!m_currentLevelData.IsTraining)
        {
            if (result.playerGoal || IsCurrentSequenceGoalCinematic())
            {
                Debugger.Log("HIGHLIGHTS", "EndSequence, goal");
                CheckLevelChallenges(result);
                SetCurrentJugadaParameters("goal");

                m_sequenceIndex++;

                if (m_sequenceIndex < m_sequenceAmount)
                {
                    MEC.Timing.StartUpdateCoroutine(FadeAndNextSequence());
                }

                // A successful play resets the retry count for the next play.
                m_retryCount = 0;
            }
            else
            {
                Debugger.Log("HIGHLIGHTS", "EndSequence, no goal");
                // A miss costs one energy unit and resets the paid retries. The play restarts from
                // the first gameplay sequence if energy or unlimited energy remains.
                SSHProgressData.Instance.DecreaseEnergy();
                Singleton<RetryMNG>.Instance.ResetRetries();
                SSHFlow.CheckEnergyTutorial();
                m_retryCount++;

                Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.energyPlay);

                if (SSHProgressData.Instance.EnergyUnits > 0 || Singleton<EnergyRecovery>.Instance.IsUnlimitedEnergyActive())
                {
                    SetCurrentJugadaParameters("fail");

                    // Rewinds to the first gameplay sequence, so entries listed before it are not
                    // played again.
                    m_sequenceIndex = m_firstGameplaySequenceIndex;
                    MEC.Timing.StartUpdateCoroutine(FadeAndNextSequence());
                }
                else
                {
                    // Out of energy: the shop popup opens, and its close callback checks energy
                    // again. It restarts the play if energy is now available, and otherwise leaves
                    // the level and reports it as abandoned.
                    SSHSound.NoEnergy();
                    DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.EnergyShop);
                    PopupLauncher.ShopPopup(MatchUI.Popup02, ShopContent.ShopProduct.ProductType.ENERGY, () =>
                    {
                        if (SSHProgressData.Instance.EnergyUnits > 0 || Singleton<EnergyRecovery>.Instance.IsUnlimitedEnergyActive())
                        {
                            SetCurrentJugadaParameters("fail");

                            m_sequenceIndex = m_firstGameplaySequenceIndex;
                            MEC.Timing.StartUpdateCoroutine(FadeAndNextSequence());
                        }
                        else
                        {
                            EndLevel(false);
                            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionAbandoned);
                        }

                        DeltaDnaData.SetCurrentScreen(DeltaDnaTypes.Screens.Match);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Realiza una transición de intro o outro
    /// </summary>
    /// <param name="type">bien de intro o de outro</param>
    private void LaunchTransition(SCTransitionType type)
    {
        // Intro and outro both use aspect ids 1 and 2 and skip the second cutscene. Only
        // StartMatch also hooks a handler to MatchLoadingFinished.
        SCTransitionConfig introConfig = new SCTransitionConfig();
        introConfig.PlayerTeamAspectId = 1;
        introConfig.EnemyTeamAspectId = 2;
        introConfig.transitionType = type;
        introConfig.SkipSecondCutscene = true;

        NamesAndNumbers.NamesAndNumbersData namesAndNumbersData = NamesAndNumbers.GetNamesAndNumbers(m_currentLevelData.PlayerTeam.Name, m_currentLevelData.OpponentTeam.Name);

        introConfig.PlayerTeamNames = namesAndNumbersData.TeamANames;
        introConfig.OpponentTeamNames = namesAndNumbersData.TeamBNames;
        introConfig.PlayerTeamNumbers = namesAndNumbersData.TeamANumbers;
        introConfig.OpponentTeamNumbers = namesAndNumbersData.TeamBNumbers;

        if (type == SCTransitionType.StartMatch)
        {
            // Runs when the match scene finishes loading. It hides the SSCamera camera until
            // EndIntro turns it back on, applies the chosen kits to ally and enemy materials,
            // colours the referees, forces full detail on cutscene players and sets crowd flags to
            // the home side's main kit.
            SCEvents.Subscribe(SCEvents.SCEventTypes.MatchLoadingFinished, () =>
            {
                if (UnityEngine.Object.FindObjectOfType<SSCamera>() != null)
                {
                    UnityEngine.Object.FindObjectOfType<SSCamera>().GetComponent<Camera>().enabled = false;
                }

                // AQUI CONFIGURAMOS LOS COLORES DE LAS CAMISETAS, PANTALONES Y ESO
                ClothesData clothesData = GetTeamClothesConfiguration();

                MaterialConfigurer.Instance.ConfigureAllyMaterials(clothesData.friendShirtColor1, clothesData.friendShirtColor2,
                    clothesData.friendPantsColor, clothesData.friendClothesType);

                MaterialConfigurer.Instance.ConfigureEnemyMaterials(clothesData.enemyShirtColor1, clothesData.enemyShirtColor2,
                    clothesData.enemyPantsColor, clothesData.enemyClothesType);

                ConfigureRefs();

                RemoveIntroLOD();

                if (m_currentLevelData.Visitor)
                {
                    SSHStadiumConfig.SetFlags(m_currentLevelData.OpponentTeam.ClothesType, m_currentLevelData.OpponentTeam.ShirtColor1, m_currentLevelData.OpponentTeam.ShirtColor2);
                }
                else
                {
                    SSHStadiumConfig.SetFlags(m_currentLevelData.PlayerTeam.ClothesType, m_currentLevelData.PlayerTeam.ShirtColor1, m_currentLevelData.PlayerTeam.ShirtColor2);
                }
            }, true);

            // StartMatch ends in EndIntro, which starts the entry at m_sequenceIndex; every other
            // transition type ends in EndOutro.
            SoccerCore.LaunchTransition(introConfig, EndIntro, SSHeroValues.MATCH_UI_SCENE_NAME);
        }
        else
        {
            SoccerCore.LaunchTransition(introConfig, EndOutro, SSHeroValues.MATCH_UI_SCENE_NAME);
        }
    }

    /// <summary>
    /// Fades out, restores normal time scale and sends the play event. After 0.6 seconds it
    /// launches the entry at m_sequenceIndex, which the caller has already moved.
    /// </summary>
    private IEnumerator<float> FadeAndNextSequence()
    {
        SSHFade.FadeOut();
        Time.timeScale = 1f;
        Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.jugada);
        yield return MEC.Timing.WaitForSeconds(0.6f);
        try
        {
            LaunchNextSequence();
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error al cargar siguiente secuencia: " + e.Message);
            SSHMenu.Instance.LoadMenu(false, false);
        }
    }

    /// <summary>
    /// Removes the eight handlers that LaunchLevel subscribes. Any handler added in LaunchLevel
    /// must be removed here too, or it stays subscribed across launches.
    /// </summary>
    public void EventsAndCoroutineCleanup()
    {
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.ReplayTimeStart, OnRetryTimeStart);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallGoal, OnBallGoal);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.MatchLoadingFinished, OnMatchLoadingFinished);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceLoaded, OnSequenceLoaded);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallReadyToLaunch, OnBallReadyToLaunch);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.MatchStart, OnMatchStart);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.AutoplaySkip, OnAutoplaySkip);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.RetryRewindFinished, OnRetryRewindFinished);

        // Training events are cleared only when the current level is training, which matches how
        // LaunchLevel subscribed them.
        if (m_currentLevelData != null && m_currentLevelData.IsTraining)
        {
            SCEvents.ClearEvent(SCEvents.SCEventTypes.TrainingLaunched);
            SCEvents.ClearEvent(SCEvents.SCEventTypes.TrainingVictory);
            SCEvents.ClearEvent(SCEvents.SCEventTypes.TrainingFail);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.TrainingBallLaunch, OnTrainingBallLaunch);
        }

        MEC.Timing.KillCoroutine(FadeAndNextSequence().GetType());
        MEC.Timing.KillCoroutine(LevelEndRoutine().GetType());

        MEC.Timing.KillCoroutine(CancelRetry().GetType());
    }

    /// <summary>
    /// Launches the same level index again through the menu.
    /// </summary>
    private void Relaunch()
    {

        SSHMenu.Instance.LaunchLevel(m_launchedLevel);
    }

    #region Events
    /// <summary>
    /// Runs for every loaded sequence. It fades in and marks the hero agent, except on level index
    /// 0, in training and under autoplay. It then resets the action counter and its skip flag,
    /// blocks camera input and sets the player's name with number 22.
    /// </summary>
    private void OnSequenceLoaded()
    {
        SSHFade.FadeIn();

        if (m_launchedLevel != 0 && !IsCurrentLevelTraining() && !SequenceMNG.Instance.Autoplay)
        {
            MonoBehaviour.Instantiate<GameObject>(AssetReferences.Instance.HeroAgentMark, SequenceMNG.Instance.PlayerAgent.transform);
        }
        m_sequenceActionsCount = 0;
        m_ignoreNextActionCountIncrement = false;

        SSCamera.Instance.BlockInput = true;

        MaterialConfigurer.Instance.SetPlayerAgentNameAndNumber(SSHProgressData.Instance.PlayerName, 22);

        // Match levels then set the crowd flags from the home side's main kit and a special flag
        // named after the home team.
        if (!IsCurrentLevelTraining())
        {
            if (m_currentLevelData.Visitor)
            {
                SSHStadiumConfig.SetFlags(m_currentLevelData.OpponentTeam.ClothesType, m_currentLevelData.OpponentTeam.ShirtColor1, m_currentLevelData.OpponentTeam.ShirtColor2);
            }
            else
            {
                SSHStadiumConfig.SetFlags(m_currentLevelData.PlayerTeam.ClothesType, m_currentLevelData.PlayerTeam.ShirtColor1, m_currentLevelData.PlayerTeam.ShirtColor2);
            }

            string specialStadiumName;

            if (!m_currentLevelData.Visitor)
                specialStadiumName = m_currentLevelData.PlayerTeam.Name;
            else
                specialStadiumName = m_currentLevelData.OpponentTeam.Name;

            SSHStadiumConfig.SetSpecialFlag(specialStadiumName);
        }
    }

    /// <summary>
    /// Fades in, resets paid retries and loads their cost for the new match, then signals the level
    /// intro.
    /// </summary>
    private void OnMatchStart()
    {
        SSHFade.FadeIn();

        Singleton<RetryMNG>.Instance.ResetRetries();
        Singleton<RetryMNG>.Instance.LoadRetriesCost();
        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnLevelIntro);
    }

    /// <summary>
    /// Counts actions only while an attacker holds the ball. The first such event in a sequence
    /// triggers the sequence start check. After a retry, one increment is skipped through
    /// m_ignoreNextActionCountIncrement.
    /// </summary>
    private void OnBallReadyToLaunch()
    {
        if (AIManager.Instance.AgentWithBall.AgentType == SCTypes.AgentType.Atacante)
        {
            if (m_sequenceActionsCount < 1)
            {
                SSHFlow.SequenceStartCheck(m_launchedLevel, m_sequenceIndex);
            }

            // esto impide que se incremente la cuenta de acciones si la proxima hay que ignorarla
            if (m_ignoreNextActionCountIncrement == false)
            {
                m_sequenceActionsCount++;
            }
            else
            {
                m_ignoreNextActionCountIncrement = false;
            }

            Debugger.Log("HIGHLIGHTS", "m_sequenceActionsCount: " + m_sequenceActionsCount);
            // Tutorial landmarks keyed by zero-based level and sequence. A second action completes
            // the pass tutorials; for example, level 1 sequence 0 completes once the count passes
            // 1. The curved-shot landmark on level 3 sequence 2 needs exactly one action.
            if (m_launchedLevel == 1 && m_sequenceIndex == 0 && m_sequenceActionsCount > 1)
            {
                SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShortPass_End_1);
            }
            if (m_launchedLevel == 1 && m_sequenceIndex == 2 && m_sequenceActionsCount > 1)
            {
                SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShortPass_End_2);
            }
            if (m_launchedLevel == 2 && m_sequenceIndex == 0 && m_sequenceActionsCount > 1)
            {
                SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_HeadPass_End);
            }

            if (m_launchedLevel == 3 && m_sequenceIndex == 2 && m_sequenceActionsCount > 0 && m_sequenceActionsCount < 2)
            {
                SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_Curved_End);
            }
        }

        Debugger.Log("HIGHLIGHTS", "On Ball Ready to Launch");
    }

    /// <summary>
    /// Opens a retry window, and m_freeRetry is true with probability FREE_RETRY_PROBABILITY. When
    /// retries are unlocked, the first shot of the level has its retry cancelled one frame later;
    /// any other shot raises OnRetryStart and refreshes the saved-challenge snapshot. When retries
    /// are locked, the retry starts at once, counts as a retry that also skips the next action
    /// increment, and is reported as a failed play.
    /// </summary>
    private void OnRetryTimeStart()
    {
        Debugger.Log("HIGHLIGHTS", "OnRetryTimeStart");
        m_freeRetry = UnityEngine.Random.value < SSHeroValues.FREE_RETRY_PROBABILITY;
        if (SSHFlow.RetryUnlocked)
        {
            if (IsFirstLevelShoot())
            {
                MEC.Timing.StartUpdateCoroutine(CancelRetry());
            }
            else
            {
                SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnRetryStart);

                m_alreadyCompletedChallenges = new bool[] { SSHProgressData.Instance.IsLevelChallengeCompleted(m_launchedLevel, 0), 
                                                            SSHProgressData.Instance.IsLevelChallengeCompleted(m_launchedLevel, 1), 
                                                            SSHProgressData.Instance.IsLevelChallengeCompleted(m_launchedLevel, 2) };
            }
        }
        else
        {
            ReplayMNG.Instance.LaunchRetry();
            RetryGoalkeeperDifficulty();
            SetCurrentJugadaParameters("fail");
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.repetir_jugada);
        }
    }

    /// <summary>
    /// Credits a goal and notifies its side. local starts as the Visitor flag and is flipped for
    /// goal cinematics and goalkeeper sequences. On a home level a normal goal gives AddGoal(true)
    /// with OnGoalLocal, while a goal cinematic gives AddGoal(false) with OnGoalVisitor.
    /// </summary>
    private void OnBallGoal()
    {
        if (IsCurrentLevelTraining() == true)
            return;

        bool local = m_currentLevelData.Visitor;

        if (IsCurrentSequenceGoalCinematic())
            local = !local;

        AddGoal(!local);

        if (local)
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnGoalVisitor);
        else
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnGoalLocal);

        // A goal in the last entry starts LevelEndRoutine and sends the final play's analytics.
        if (m_sequenceIndex == m_currentLevelData.Sequences.Count - 1)
        {
            MEC.Timing.StartUpdateCoroutine(LevelEndRoutine());

            SetCurrentJugadaParameters("goal");
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.jugada);
        }

        // Goal cinematics and goalkeeper sequences raise no celebration.
        if (!IsCurrentSequenceGoalCinematic())
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnCelebrationStart);

        // Tutorial landmarks for the first level: the goals in entries 0 and 1, and the goal in
        // its last entry.
        if (m_launchedLevel == 0 && m_sequenceIndex == 0)
        {
            SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShootLeft_End);
        }

        if (m_launchedLevel == 0 && m_sequenceIndex == 1)
        {
            SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Tutorial_ShootRight_End);
        }

        if (m_sequenceIndex == m_currentLevelData.Sequences.Count - 1 && m_launchedLevel == 0)
        {
            SSHProgressData.Instance.CompleteFtueLandmark(DeltaDnaTypes.FtueLandmarks.Level_End_1);
        }
    }

    private void OnAutoplaySkip()
    {
        m_autoplaySkipped = true;
    }

    /// <summary>
    /// Plays out the level end, starting by checking challenges once more against the last sequence
    /// result. Outside autoplay the celebration lasts until a click or until CELEBRATION_TIME of
    /// unscaled time passes. In autoplay it waits up to two seconds unless autoplay was skipped, in
    /// which case it waits one frame. Unscaled time keeps these waits independent of
    /// Time.timeScale.
    /// </summary>
    private IEnumerator<float> LevelEndRoutine()
    {
        CheckLevelChallenges(SequenceMNG.Instance.SequenceResultData);

        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnLevelOutro);

        if (!SequenceMNG.Instance.Autoplay)
        {
            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnCelebrationStart);

            float tCelebrationEnd = Time.unscaledTime + SCPublicParams.Instance.CELEBRATION_TIME;
            while (!Input.GetMouseButtonDown(0) && Time.unscaledTime < tCelebrationEnd)
            {
                yield return 0;
            }

            SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnCelebrationEnd);
        }
        else if (!m_autoplaySkipped)
        {
            float timeEnd = Time.unscaledTime + 2;
            while (!Input.GetMouseButtonDown(0) && Time.unscaledTime < timeEnd)
            {
                yield return 0;
            }
        }
        else
        {
            yield return 0;
        }
        // Replay cameras are pushed back to depth -3 while the outro plays; EndOutro sets them
        // back to 0.
        foreach (GameObject rcObject in SSCamera.Instance.m_replayCameras)
        {
            rcObject.GetComponent<Camera>().depth = -3;
        }
        // Cleared before the outro is launched, because EndOutro sets it and the loop below waits
        // for it.
        m_outroFinished = false;

        // FinalScore is read as home-away, so 2-1 gives home 2 and visitor 1, and a player on the
        // visiting side wins with 1-2. A draw also plays the victory transition. A score without a
        // hyphen or with non-numeric parts throws.
        int homeGoals = int.Parse(m_currentLevelData.FinalScore.Split('-')[0]);
        int visitorGoals = int.Parse(m_currentLevelData.FinalScore.Split('-')[1]);

        if(homeGoals == visitorGoals)
            LaunchTransition(SCTransitionType.MatchEndVictory);
        else if ((m_currentLevelData.Visitor && visitorGoals > homeGoals) || (!m_currentLevelData.Visitor && homeGoals > visitorGoals))
            LaunchTransition(SCTransitionType.MatchEndVictory);
        else
            LaunchTransition(SCTransitionType.MatchEndDefeat);

        // Challenges are saved and the level cleared before the server call, so local progress
        // does not depend on its reply.
        SaveClearedChallenges();
        SSHProgressData.Instance.SetLevelCleared(m_launchedLevel);

        // Stars are the challenges met in this run, so true, false, true gives 2.
        int totalStars = (m_challenges[0] ? 1 : 0) + (m_challenges[1] ? 1 : 0) + (m_challenges[2] ? 1 : 0);
        int season = SSHProgressData.Instance.GetSeason(m_launchedLevel);

        int levelIndex = SSHProgressData.Instance.GetSeasonLevel(m_launchedLevel);

        bool isTraining = IsCurrentLevelTraining();

        // seasonFinished is true for the last level of a season. seasonAllStarsCompleted is true
        // when the season holds three stars for every level.
        bool seasonFinished = (levelIndex == SSHeroValues.LEVELS_PER_SEASON - 1);
        bool seasonAllStarsCompleted = SSHProgressData.Instance.GetSeasonStars(season) == SSHeroValues.LEVELS_PER_SEASON * 3;

        // Set inside the popularity fetch callback after a success, or by the error callback while
        // still logged in. The routine waits for it before raising OnLevelEnd.
        bool playfabResponseObtained = false;
        PlayfabManager.Instance.FinishLevel(totalStars, season, isTraining, seasonFinished, seasonAllStarsCompleted, levelIndex, m_currentLevelData.GetPlayerGoals,
            finishLevelResult =>
            {
                LastLevelPlayfabResponse = finishLevelResult;

                Singleton<SSHPopularityMNG>.Instance.FetchCurrentPopularity(() =>
                {
                    playfabResponseObtained = true;
                    return;
                }, true);

                SSHProgressData.Instance.CoinsFromLastLevel = 0;
                DeltaDnaData.SaveLevelRewardParameters(SSHProgressData.Instance.CoinsFromLastLevel, finishLevelResult.PopularityRangeEarn);
                SSHProgressData.Instance.SetCoins(SSHProgressData.Instance.Coins + SSHProgressData.Instance.CoinsFromLastLevel);
            },
            () =>
            {
                // ServiceUnavailable logs out and queues FinishLevel again: its retry ends the wait; other errors end it with no gain
                if (PlayfabManager.Instance.LoggedIn)
                {
                    LastLevelPlayfabResponse = new PlayfabManager.SSHFinishLevelResponse();
                    playfabResponseObtained = true;
                }
            });

        ParticlesCamera.Enable();

        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnCelebrationStart);        

        // Waits for the outro first and then for the server reply, so OnLevelEnd fires only after
        // both have finished.
        while (!m_outroFinished)
        {
            yield return 0;
        }

        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnCelebrationEnd);

        while (!playfabResponseObtained)
        {
            yield return 0;
        }

        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnLevelEnd);
    }

    /// <summary>
    /// Marks the outro finished and brings the replay cameras back to depth 0. If no replay camera
    /// is active with its camera enabled, the first one is switched on so that something renders.
    /// </summary>
    private void EndOutro(SCSequenceResult result)
    {
        m_outroFinished = true;

        bool noCameraEnabled = true;
        // Desactivar cámaras
        foreach (GameObject cameraGO in SSCamera.Instance.m_replayCameras)
        {
            if (cameraGO.activeInHierarchy && cameraGO.GetComponent<Camera>().enabled == true)
            {
                noCameraEnabled = false;
            }

            cameraGO.GetComponent<Camera>().depth = 0;
        }

        if (noCameraEnabled)
        {
            SSCamera.Instance.m_replayCameras[0].SetActive(true);
            SSCamera.Instance.m_replayCameras[0].GetComponent<Camera>().enabled = true;
        }
    }

    /// <summary>
    /// Cancels the retry one frame after the retry window opens, rather than inside the event
    /// handler.
    /// </summary>
    IEnumerator<float> CancelRetry()
    {
        yield return 0;
        ReplayMNG.Instance.CancelRetry();
    }

    /// <summary>
    /// cuenta un reintento y hace que se ignore el siguiente incremento de acciones
    /// </summary>
    public void RetryGoalkeeperDifficulty()
    {
        m_retryCount++;
        m_ignoreNextActionCountIncrement = true;
    }

    /// <summary>
    /// After a rewind, when the ball carrier's action point allows a shot, adjusts its forced
    /// goalkeeper difficulty on even retry counts, including 0. An unset value of 0 becomes
    /// VERY_HARD, and any value above EASY drops one step. An unset point is set to VERY_HARD at
    /// the first even count and lowered one step at each later even count; odd counts leave it
    /// alone.
    /// </summary>
    void OnRetryRewindFinished()
    {
        if (AIManager.Instance.AgentWithBall != null && AIManager.Instance.AgentWithBall.CurrentActionPoint != null)
        {
            if (AIManager.Instance.AgentWithBall.CurrentActionPoint.AllowShoot == true)
            {
                if (m_retryCount % 2 == 0)
                {
                    if (AIManager.Instance.AgentWithBall.CurrentActionPoint.ForceGoalkeeperDificulty == 0)
                    {
                        AIManager.Instance.AgentWithBall.CurrentActionPoint.ForceGoalkeeperDificulty = SCSequenceDifficulty.VERY_HARD;
                    }
                    else if (AIManager.Instance.AgentWithBall.CurrentActionPoint.ForceGoalkeeperDificulty > SCSequenceDifficulty.EASY)
                    {
                        AIManager.Instance.AgentWithBall.CurrentActionPoint.ForceGoalkeeperDificulty--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns the SSCamera camera back on after the start transition hid it, drops the core fade and
    /// sets the fade to out. It then launches the entry at m_sequenceIndex, or ends the level when
    /// the index has passed the end.
    /// </summary>
    private void EndIntro(SCSequenceResult result)
    {
        UnityEngine.Object.FindObjectOfType<SSCamera>().GetComponent<Camera>().enabled = true;

        SSHFade.DisableCoreFade();
        SSHFade.SetOut();

        if (m_sequenceIndex < m_sequenceAmount)
            LaunchNextSequence();
        else
        {
            EndLevel(true);
        }
    }

    /// <summary>
    /// Only ever sets slots to true, so a challenge met in any sequence of the run stays met. Each
    /// challenge is still evaluated on every call, so counted types keep accumulating.
    /// </summary>
    private void CheckLevelChallenges(SCSequenceResult result)
    {
        if (CheckChallengeCompleted(m_currentLevelData.Challenge1, 0, result))
        {
            m_challenges[0] = true;
        }

        if (CheckChallengeCompleted(m_currentLevelData.Challenge2, 1, result))
        {
            m_challenges[1] = true;
        }

        if (CheckChallengeCompleted(m_currentLevelData.Challenge3, 2, result))
        {
            m_challenges[2] = true;
        }
    }

    /// <summary>
    /// STANDARD_GOALS is met by any call. Counted types add one to their counter when the result
    /// shows that kind of goal, and are met once the counter reaches ChallengeValue; with a value
    /// of 2, the first header goal returns false and the second returns true. Distance and pass
    /// types look only at this sequence's result and are inclusive at the limit. Anything else
    /// returns false.
    /// </summary>
    private bool CheckChallengeCompleted(Level.Challenge challenge, int challengeIndex, SCSequenceResult sequenceResult)
    {
        if (challenge.ChallengeType == Level.LevelChallenge.STANDARD_GOALS)
        {
            return true;
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.HERO_GOAL && sequenceResult.heroGoal ||
                    challenge.ChallengeType == Level.LevelChallenge.HERO_ASSIST && sequenceResult.heroAssist ||
                    challenge.ChallengeType == Level.LevelChallenge.TOP_CORNER_GOAL && sequenceResult.topCorner ||
                    challenge.ChallengeType == Level.LevelChallenge.BOTTOM_CORNER_GOAL && sequenceResult.bottomCorner ||
                    challenge.ChallengeType == Level.LevelChallenge.OFF_THE_WOODWORK && sequenceResult.offTheWoodwork ||
                    challenge.ChallengeType == Level.LevelChallenge.HEADER_GOAL && sequenceResult.headerGoal ||
                    challenge.ChallengeType == Level.LevelChallenge.FREEKICK_GOAL && sequenceResult.freekickGoal ||
                    challenge.ChallengeType == Level.LevelChallenge.PENALTY_GOAL && sequenceResult.penaltyGoal ||
                    challenge.ChallengeType == Level.LevelChallenge.SCISSORKICK_GOAL && sequenceResult.scissorKickGoal ||
                    challenge.ChallengeType == Level.LevelChallenge.VOLLEY_GOAL && sequenceResult.volleyGoal)
        {
            Debugger.Log("MESSAGES", challenge.ChallengeType.ToString());
            m_challengesCounter[challengeIndex]++;

            if (m_challengesCounter[challengeIndex] >= challenge.ChallengeValue)
            {
                Debugger.Log("MESSAGES", challenge.ChallengeType.ToString() + " completado todas las veces necesarias.");
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.GREATER_DISTANCE_GOAL)
        {
            if (sequenceResult.goalDistance >= challenge.ChallengeValue)
            {
                Debugger.Log("MESSAGES", challenge.ChallengeType.ToString());
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.LESS_DISTANCE_GOAL)
        {
            if (sequenceResult.goalDistance <= challenge.ChallengeValue)
            {
                Debugger.Log("MESSAGES", challenge.ChallengeType.ToString());
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.MORE_PASSES)
        {
            if (sequenceResult.PassesCounter >= challenge.ChallengeValue)
            {
                Debugger.Log("MESSAGES", challenge.ChallengeType.ToString());
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (challenge.ChallengeType == Level.LevelChallenge.LESS_PASSES)
        {
            if (sequenceResult.PassesCounter <= challenge.ChallengeValue)
            {
                Debugger.Log("MESSAGES", challenge.ChallengeType.ToString());
                return true;
            }
            else
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Saves and announces only new stars, meaning those met in this run and not completed before.
    /// Analytics get missionCompleted when at least one star is new, and missionFailed otherwise,
    /// even though the level itself is marked cleared.
    /// </summary>
    private void SaveClearedChallenges()
    {
        bool challenge1New = m_challenges[0] && !m_alreadyCompletedChallenges[0];
        bool challenge2New = m_challenges[1] && !m_alreadyCompletedChallenges[1];
        bool challenge3New = m_challenges[2] && !m_alreadyCompletedChallenges[2];

        if (challenge1New == true)
        {
            Debugger.Log("HIGHLIGHTS", "<color=#ffcc00>RETO 1 COMPLETADO " + m_currentLevelData.Challenge1.ChallengeType + "</color>");
            SSHProgressData.Instance.SetLevelChallengeCompleted(m_launchedLevel, 0);
            SSHMenu.Instance.NewStarEarned(m_launchedLevel, 0);            
        }

        if (challenge2New)
        {
            Debugger.Log("HIGHLIGHTS", "<color=#ffcc00>RETO 2 COMPLETADO " + m_currentLevelData.Challenge2.ChallengeType + "</color>");
            SSHProgressData.Instance.SetLevelChallengeCompleted(m_launchedLevel, 1);
            SSHMenu.Instance.NewStarEarned(m_launchedLevel, 1);
        }

        if (challenge3New)
        {
            Debugger.Log("HIGHLIGHTS", "<color=#ffcc00>RETO 3 COMPLETADO " + m_currentLevelData.Challenge3.ChallengeType + "</color>");
            SSHProgressData.Instance.SetLevelChallengeCompleted(m_launchedLevel, 2);
            SSHMenu.Instance.NewStarEarned(m_launchedLevel, 2);
        }

        DeltaDnaData.ChallengeCompletion = new DeltaDnaTypes.ChallengeCompletionData
        {
            newStar1 = challenge1New,
            newStar2 = challenge2New,
            newStar3 = challenge3New,
            alreadyCompleted1 = m_alreadyCompletedChallenges[0],
            alreadyCompleted2 = m_alreadyCompletedChallenges[1],
            alreadyCompleted3 = m_alreadyCompletedChallenges[2],
        };

        if (challenge1New || challenge2New || challenge3New)
        {
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionCompleted);
        }
        else
        {
            Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionFailed);
        }
    }

    /// <summary>
    /// Picks the grass pattern by level index modulo the pattern count, so with three patterns
    /// level 7 uses pattern 1. STADIUM_A shows the large stadium with its third tier and third
    /// crowd zone, STADIUM_B shows it with both hidden, and STADIUM_C or any other value shows the
    /// small stadium.
    /// </summary>
    private void OnMatchLoadingFinished()
    {
        int grassPatternIndex = this.m_launchedLevel % AssetReferences.Instance.GrassPatterns.Length;

        // Seteamos el material del cesped para el estadio normal
        try
        {
            GameObject MatchRootGo = GameObject.Find("MatchArt_Root");

            if (MatchRootGo != null)
            {
                MeshRenderer grassToChangeMaterial = MatchRootGo.transform.Find("Estadio/Cesped").GetComponent<MeshRenderer>();
                grassToChangeMaterial.material.SetTexture("_PatternTex", AssetReferences.Instance.GrassPatterns[grassPatternIndex]);
            }

            // Configuración de estadio, activación de bancadas..
            if (MatchRootGo != null)
            {
                GameObject estadio = MatchRootGo.transform.Find("Estadio").gameObject;
                GameObject estadioChico = MatchRootGo.transform.Find("EstadioChico").gameObject;
                GameObject segundaPlanta = MatchRootGo.transform.Find("Estadio/SegundaPlanta").gameObject;
                GameObject terceraPlanta = MatchRootGo.transform.Find("Estadio/TerceraPlanta").gameObject;
                GameObject crowdZona1 = MatchRootGo.transform.Find("Estadio/CrowdZona1").gameObject;
                GameObject crowdZona2 = MatchRootGo.transform.Find("Estadio/CrowdZona2").gameObject;
                GameObject crowdZona3 = MatchRootGo.transform.Find("Estadio/CrowdZona3").gameObject;

                if (m_currentLevelData.Stadium == Level.StadiumType.STADIUM_A)
                {
                    estadioChico.SetActive(false);
                    estadio.SetActive(true);
                    terceraPlanta.SetActive(true);
                    crowdZona3.SetActive(true);
                }
                else if (m_currentLevelData.Stadium == Level.StadiumType.STADIUM_B)
                {
                    estadioChico.SetActive(false);
                    estadio.SetActive(true);
                    terceraPlanta.SetActive(false);
                    crowdZona3.SetActive(false);
                }
                else if (m_currentLevelData.Stadium == Level.StadiumType.STADIUM_C)
                {
                    estadioChico.SetActive(true);
                    estadio.SetActive(false);
                }
                else
                {
                    estadioChico.SetActive(true);
                    estadio.SetActive(false);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error al configurar el estadio: " + e.Message);
        }

        // Comprueba lo que se ha llamado y segun esto lo que tiene que hacer o no.
        SSHFlow.MatchStartCheck(m_launchedLevel);
    }


    /// <summary>
    /// The score sets the stars: above 0 completes challenge 0, above 1 also completes challenge 1,
    /// and above 2 completes all three, so a score of 2 saves two stars. The level is cleared and
    /// its end signalled even with a score of 0.
    /// </summary>
    private void OnTrainingVictory()
    {
        if (TrainingPlay.Instance.Score > 0)
        {
            SSHProgressData.Instance.SetLevelChallengeCompleted(m_launchedLevel, 0);
        }
        if (TrainingPlay.Instance.Score > 1)
        {
            SSHProgressData.Instance.SetLevelChallengeCompleted(m_launchedLevel, 1);
        }
        if (TrainingPlay.Instance.Score > 2)
        {
            SSHProgressData.Instance.SetLevelChallengeCompleted(m_launchedLevel, 2);
        }

        Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionCompleted);
        SSHProgressData.Instance.SetLevelCleared(m_launchedLevel);

        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnLevelEnd);
    }

    /// <summary>
    /// Reports the failure and ends the level without saving any progress.
    /// </summary>
    private void OnTrainingFail()
    {
        Singleton<SSHDeltaDna>.Instance.SendEvent(DeltaDnaTypes.Events.missionFailed);

        SSHeroEvents.Notify(SSHeroEvents.SSHEventTypes.OnLevelEnd);
    }

    private void OnTrainingBallLaunch()
    {
    }

    #endregion

    /// <summary>
    /// Collects referee objects from whichever intro cutscenes were instantiated, then colours
    /// every referee material from the Referee team data. The two try blocks are separate so that a
    /// missing referee object does not stop the material colouring.
    /// </summary>
    void ConfigureRefs()
    {
        List<GameObject> referees = new List<GameObject>();

        try
        {
            // Si se ha cargado el intro tipo 1 tomamos lo tres árbitros
            if (MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_01(Clone)") != null)
            {
                referees.Add(MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_01(Clone)/Referee1").gameObject);
                referees.Add(MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_01(Clone)/Referee2").gameObject);
                referees.Add(MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_01(Clone)/Referee3").gameObject);
            }

            if (MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_02(Clone)") != null)
            {

                referees.Add(MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_02(Clone)/Referee1").gameObject);
                referees.Add(MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_02(Clone)/Referee2").gameObject);
                referees.Add(MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_PlayersWalk_02(Clone)/Referee3").gameObject);
            }

            if (MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_Handshake(Clone)") != null)
            {
                referees.Add(MatchGamePlay_LS.Instance.transform.Find("CutScenes/MatchIntro_Handshake(Clone)/Referee").gameObject);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error al tomar referencia de arbitros: " + e.Message);
        }

        try
        {
            SCTypes.TipoEquipacion clothesType = TeamsData.GetTeamData("Referee").ClothesType;
            Color shirtColor1 = TeamsData.GetTeamData("Referee").ShirtColor1;
            Color shirtColor2 = TeamsData.GetTeamData("Referee").ShirtColor2;
            Color pantsColor = TeamsData.GetTeamData("Referee").PantsColor;

            // Null entries in the referee material list are skipped, not coloured.
            foreach (Material refereeMaterial in MaterialConfigurer.Instance.RefereeMaterials)
            {
                if (refereeMaterial != null)
                {
                    refereeMaterial.SetColor("_Shirt1", shirtColor1);
                    refereeMaterial.SetColor("_Shirt2", shirtColor2);
                    refereeMaterial.SetColor("_Pants", pantsColor);
                    refereeMaterial.SetTexture("_ShirtTex", MaterialConfigurer.Instance.GetTextureTShirt(clothesType));
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error al tomar/aplicar datos de color de arbitros: " + e.Message);
        }

    }

    /// <summary>
    /// For every cutscene under CutScenes, forces LOD 0 on the body of each child whose name starts
    /// with Ally or Enemy, so that intro players render at full detail.
    /// </summary>
    public void RemoveIntroLOD()
    {
        foreach (Transform cut in GameObject.Find("CutScenes").transform)
        {
            foreach (Transform agent in cut)
            {
                if (agent.name.StartsWith("Ally") || agent.name.StartsWith("Enemy"))
                    agent.Find("Player:Geometria/Player:Cuerpo").GetComponent<LODGroup>().ForceLOD(0);
            } // end foreach
        } // end foreach
    }

    /// <summary>
    /// For every defense and attack agent, destroys the low-detail renderers and the LOD groups of
    /// the kit and full-body meshes, and disables the remaining renderer on both. Destroy takes
    /// effect at the end of the frame, while the disabling happens immediately.
    /// </summary>
    public void HackRemoveLOD()
    {
        for (int i = 0; i < SequenceMNG.Instance.DefenseAgents.Count; i++)
        {
            UnityEngine.Object.Destroy(SequenceMNG.Instance.DefenseAgents[i].transform.Find("Player:Geometria/Player:PlayerEquipacion/Player:PlayerLow1Equipacion").GetComponent<SkinnedMeshRenderer>());
            UnityEngine.Object.Destroy(SequenceMNG.Instance.DefenseAgents[i].transform.Find("Player:Geometria/Player:PlayerEquipacion").GetComponent<LODGroup>());
            SequenceMNG.Instance.DefenseAgents[i].transform.Find("Player:Geometria/Player:PlayerEquipacion").GetComponent<SkinnedMeshRenderer>().enabled = false;

            UnityEngine.Object.Destroy(SequenceMNG.Instance.DefenseAgents[i].transform.Find("Player:Geometria/Player:CuerpoCompleto/Player:CuerpoCompletoLow01").GetComponent<SkinnedMeshRenderer>());
            UnityEngine.Object.Destroy(SequenceMNG.Instance.DefenseAgents[i].transform.Find("Player:Geometria/Player:CuerpoCompleto").GetComponent<LODGroup>());
            SequenceMNG.Instance.DefenseAgents[i].transform.Find("Player:Geometria/Player:CuerpoCompleto").GetComponent<SkinnedMeshRenderer>().enabled = false;
        }

        for (int i = 0; i < SequenceMNG.Instance.AttackAgents.Count; i++)
        {
            UnityEngine.Object.Destroy(SequenceMNG.Instance.AttackAgents[i].transform.Find("Player:Geometria/Player:PlayerEquipacion/Player:PlayerLow1Equipacion").GetComponent<SkinnedMeshRenderer>());
            UnityEngine.Object.Destroy(SequenceMNG.Instance.AttackAgents[i].transform.Find("Player:Geometria/Player:PlayerEquipacion").GetComponent<LODGroup>());
            SequenceMNG.Instance.AttackAgents[i].transform.Find("Player:Geometria/Player:PlayerEquipacion").GetComponent<SkinnedMeshRenderer>().enabled = false;

            UnityEngine.Object.Destroy(SequenceMNG.Instance.AttackAgents[i].transform.Find("Player:Geometria/Player:CuerpoCompleto/Player:CuerpoCompletoLow01").GetComponent<SkinnedMeshRenderer>());
            UnityEngine.Object.Destroy(SequenceMNG.Instance.AttackAgents[i].transform.Find("Player:Geometria/Player:CuerpoCompleto").GetComponent<LODGroup>());
            SequenceMNG.Instance.AttackAgents[i].transform.Find("Player:Geometria/Player:CuerpoCompleto").GetComponent<SkinnedMeshRenderer>().enabled = false;
        }
    }
}
