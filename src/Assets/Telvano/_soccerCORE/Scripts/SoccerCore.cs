/*
 * Loads the match, training and character-selection scenes additively and starts soccer sequences
 * inside them. Public launch methods store the sequence config and callback, then hand a coroutine
 * to a hidden GameObject created on first use, because a static class cannot run coroutines
 * itself. Each launch coroutine first waits for a scene-loading coroutine, then resets
 * SequenceMNG, feeds it the config's JSON and raises SequenceLoaded through SCEvents. The flag
 * properties read the stored config, and the extra scene recorded while loading is the one
 * Unload3DSimulation later removes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Telvano.CharacterCustomization;
using Telvano.SS.CameraSystem;
using Telvano.TimeManagement;

namespace Telvano.SoccerCORE
{
    /// <summary>
    /// All state is static and shared by every caller, so each new launch overwrites the config and
    /// extra scene left by the one before it.
    /// </summary>
    public static class SoccerCore
    {
        #region Internal properties

        /// <summary>
        /// These names are passed to SceneManager by name, so they must match the scene names in
        /// the build for the loads and unloads below to find them.
        /// </summary>
        public const string TrainingArtScene = "TrainingArt";
        public const string MatchGamePlayScene = "MatchGamePlay";
        public const string MatchArtScene = "MatchArt";
        public const string CharacterSelectionScene = "CharacterSelection";
        /// <summary>
        /// Lets IsSCEditorLauncher report true even when no SCEditorLauncher instance exists.
        /// </summary>
        public static bool ForceEditorLauncher = false;

        /// <summary>
        /// Set on the first StartCoroutine call and reused afterwards; this class never destroys
        /// it.
        /// </summary>
        private static MonoBehaviour m_coroutineLauncher = null;
        /// <summary>
        /// A struct, so this is a copy: changing the caller's config after LaunchSequence has no
        /// effect, and the UseTimeStop setter and RelaunchCurrentSequence change only this copy.
        /// </summary>
        private static SCSequenceConfig m_currentConfig;
        /// <summary>
        /// Only IsTutorialMatch reads or writes this; no launch or unload resets it.
        /// </summary>
        private static bool m_isTutorial = false;
        /// <summary>
        /// Set by LaunchSequence only when non-empty, but overwritten with the raw argument, null
        /// included, by every 3D load coroutine; the cinematic and goalkeeper loads and the unload
        /// read it.
        /// </summary>
        private static string m_extraSceneToUnload = null;

        #endregion

        #region Public properties

        public static SCSequenceConfig CurrentSequenceConfig
        {
            get { return m_currentConfig; }
        }

        /// <summary>
        /// True when the editor launcher singleton is present or ForceEditorLauncher is set.
        /// </summary>
        public static bool IsSCEditorLauncher
        {
            get { return SCEditorLauncher.Instance != null || ForceEditorLauncher; }
        }

        public static bool IsTutorialMatch
        {
            get { return m_isTutorial; }
            set { m_isTutorial = value; }
        }

        /// <summary>
        /// Decided by whether a Training_LS instance exists, not by the config's sequence type;
        /// UnloadMatch3DScenes uses it to pick which art scene to unload.
        /// </summary>
        public static bool IsTraining
        {
            get { return Training_LS.Instance != null; }
        }

        /// <summary>
        /// Before any launch the stored config is the default struct, so this and the other flags
        /// read false.
        /// </summary>
        public static bool UseTimeStop
        {
            get { return m_currentConfig.useTimeStop; }
            set { m_currentConfig.useTimeStop = value; }
        }

        public static bool SkipGoalReplay
        {
            get { return m_currentConfig.skipGoalReplay; }
        }

        public static bool SkipCelebration
        {
            get { return m_currentConfig.skipCelebration; }
        }

        public static bool SkipSlowmo
        {
            get { return m_currentConfig.skipSlowmo; }
        }

        public static bool ShowShootZone
        {
            get { return m_currentConfig.drawShootZone; }
        }

        /// <summary>
        /// Maps to unskippableGoalReplay, the opposite sense of SkipGoalReplay.
        /// </summary>
        public static bool CantSkipGoalReplay
        {
            get { return m_currentConfig.unskippableGoalReplay; }
        }

        public static SCSequenceType SequenceMode
        {
            get { return m_currentConfig.sequenceType; }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Picks a load path by sequence type; Interlude and Tutorial have no branch, so for them
        /// only the config and callback are stored. For example, launching PlayerGamePlay with
        /// extra scene "X" and then GoalCinematic with null skips the assignment below, so the
        /// cinematic still loads with "X" already recorded.
        /// </summary>
        public static void LaunchSequence(SCSequenceConfig config, SequenceCallBack callback = null, string extraScene = null)
        {
            m_currentConfig = config;
            // Assigned before any loading starts; passing null clears a callback left by an
            // earlier launch.
            SequenceMNG.SequenceEndCallback = callback;
            if (!string.IsNullOrEmpty(extraScene)) m_extraSceneToUnload = extraScene;

            if (config.sequenceType == SCSequenceType.PlayerGamePlay)
            {
                // Load 3d Match Scene
                StartCoroutine(LoadMatchGamePlay(extraScene));
                // Launch sequence on 3d scene callback
            }
            else if (config.sequenceType == SCSequenceType.TrainingGamePlay)
            {
                StartCoroutine(LoadTraining(callback, extraScene));
            }
            else if (config.sequenceType == SCSequenceType.GoalCinematic)
            {
                StartCoroutine(LoadCinematicSequence(true));
            }
            else if (config.sequenceType == SCSequenceType.MissedGoalCinematic)
            {
                StartCoroutine(LoadCinematicSequence(false));
            }
            else if (config.sequenceType == SCSequenceType.GoalkeeperSequence)
            {
                StartCoroutine(LoadGoalkeeperSequence());
            }
        }

        /// <summary>
        /// Does not touch the stored sequence config; the transition config travels only as a
        /// coroutine argument.
        /// </summary>
        public static void LaunchTransition(SCTransitionConfig config, SequenceCallBack callback = null, string extraScene = null)
        {
            SequenceMNG.SequenceEndCallback = callback;
            StartCoroutine(LoadTransition(config, extraScene));
        }

        /// <summary>
        /// Rebuilds the sequence from the stored config without loading scenes, so the scenes from
        /// the earlier launch must still be loaded; types other than training and match gameplay do
        /// nothing here.
        /// </summary>
        public static void RelaunchCurrentSequence(SequenceCallBack callback = null)
        {
            if (m_currentConfig.sequenceType == SCSequenceType.TrainingGamePlay)
            {
                SSCamera.Instance.Initialized = false;
                SequenceMNG.Instance.Autoplay = false;
                SequenceMNG.Instance.New();
                SequenceMNG.Instance.LoadJsonData(m_currentConfig.sequenceJson);

                SequenceMNG.Instance.PostLoadSetup(m_currentConfig);

                ReplayMNG.Instance.DisableReplay();

                SCEvents.Notify(SCEvents.SCEventTypes.SequenceLoaded);
            }
            else if (m_currentConfig.sequenceType == SCSequenceType.PlayerGamePlay)
            {
                // BallGoal is cleared only on the match path, before the sequence is rebuilt.
                SCEvents.ClearEvent(SCEvents.SCEventTypes.BallGoal);

                SSCamera.Instance.Initialized = false;
                SequenceMNG.Instance.Autoplay = false;

                TimeScaleHelper.Instance.EnableTimeInstantly();
                // Forces time stop and replay on in the stored config before PostLoadSetup
                // receives it, whatever the original launch asked for.
                m_currentConfig.useTimeStop = true;
                m_currentConfig.ReplayEnabled = true;

                // Same order as in every load path: New, LoadJsonData, SequenceType, then
                // PostLoadSetup with the config last.
                SequenceMNG.Instance.New();
                SequenceMNG.Instance.LoadJsonData(m_currentConfig.sequenceJson);
                SequenceMNG.Instance.SequenceType = m_currentConfig.playSequenceType;
                SequenceMNG.Instance.PostLoadSetup(m_currentConfig);

                ReplayMNG.Instance.MaxReplayTime = m_currentConfig.maxReplayTime;

                SCEvents.Notify(SCEvents.SCEventTypes.SequenceLoaded);
            }
        }

        /// <summary>
        /// Replaces the config with a default one holding empty JSON and calls the scene loader
        /// directly, so the match scenes load but no sequence is started and the flag properties
        /// read false.
        /// </summary>
        public static void LoadMatch3DSimulation(string extraScene = null)
        {
            m_currentConfig = new SCSequenceConfig();
            m_currentConfig.sequenceJson = string.Empty;
            m_currentConfig.sequenceType = SCSequenceType.PlayerGamePlay;

            StartCoroutine(LoadMatch3DScenes(extraScene));
        }

        /// <summary>
        /// Removes the scenes chosen by IsTraining plus the recorded extra scene.
        /// </summary>
        public static void Unload3DSimulation()
        {
            StartCoroutine(UnloadMatch3DScenes());
        }

        /// <summary>
        /// Does nothing when no SequenceMNG instance exists.
        /// </summary>
        public static void StopSequence()
        {
            if (SequenceMNG.Instance != null)
            {
                SequenceMNG.Instance.EndSequence(true);
            }
        }

        public static void LoadCharacterSelection(System.Action callback)
        {
            StartCoroutine(LoadCharacterSelectionScene(callback));
        }

        public static void UnloadCharacterSelection(System.Action callback)
        {
            StartCoroutine(UnloadCharacterSelectionScene(callback));
        }

        #endregion

        #region Launch

        /// <summary>
        /// The Unity null check also treats a destroyed helper as null, so a new dummy object is
        /// created in that case.
        /// </summary>
        private static void StartCoroutine(IEnumerator routine)
        {
            // Create coroutine helper if not already done
            if (m_coroutineLauncher == null)
            {
                GameObject go = new GameObject("SCCoroutineDummy");
                m_coroutineLauncher = go.AddComponent<CoroutineHelper>();
            }

            // Run coroutine
            m_coroutineLauncher.StartCoroutine(routine);
        }

        /// <summary>
        /// Yielding the nested Coroutine makes this wait until every scene has loaded; with empty
        /// JSON the scenes stay loaded but no sequence is created.
        /// </summary>
        private static IEnumerator LoadMatchGamePlay(string extraScene = null)
        {
            // Async load scenes
            yield return m_coroutineLauncher.StartCoroutine(LoadMatch3DScenes(extraScene));
            // Instantiate sequence
            if (!string.IsNullOrEmpty(m_currentConfig.sequenceJson))
            {
                SSCamera.Instance.Initialized = false;
                // Autoplay and GoalCinematic off make this the player-controlled match path,
                // unlike the cinematic paths below.
                SequenceMNG.Instance.Autoplay = false;
                SequenceMNG.Instance.GoalCinematic = false;

                TimeScaleHelper.Instance.EnableTimeInstantly();


                SequenceMNG.Instance.New();
                SequenceMNG.Instance.LoadJsonData(m_currentConfig.sequenceJson);
                SequenceMNG.Instance.SequenceType = m_currentConfig.playSequenceType;
                SequenceMNG.Instance.PostLoadSetup(m_currentConfig);

                SCEvents.Notify(SCEvents.SCEventTypes.SequenceLoaded);
            }
        }

        /// <summary>
        /// Unlike the match paths there is no empty-JSON check, so the sequence is always rebuilt
        /// from sequenceJson.
        /// </summary>
        private static IEnumerator LoadTraining(SequenceCallBack callback, string extraScene = null)
        {
            yield return m_coroutineLauncher.StartCoroutine(LoadTraining3DScenes(extraScene));
            // Instantiate sequence
            // Initialize SequenceMNG with training json
            SequenceMNG.Instance.New();
            SequenceMNG.Instance.LoadJsonData(m_currentConfig.sequenceJson);
            SequenceMNG.Instance.SequenceType = m_currentConfig.playSequenceType;
            SequenceMNG.Instance.PostLoadSetup(m_currentConfig);

            // Launch TrainingSequence
            // scenes loaded and ready to play
            SCEvents.Notify(SCEvents.SCEventTypes.SequenceLoaded);
            // Runs after SequenceLoaded; the same callback was already set on SequenceMNG by
            // LaunchSequence.
            TrainingPlay.Instance.LaunchTraining(callback);
        }

        /// <summary>
        /// Loads with the recorded extra scene rather than an argument; goal selects GoalCinematic,
        /// so goal and missed-goal cinematics differ only in that flag.
        /// </summary>
        private static IEnumerator LoadCinematicSequence(bool goal)
        {
            yield return m_coroutineLauncher.StartCoroutine(LoadMatch3DScenes(m_extraSceneToUnload));
            if (!string.IsNullOrEmpty(m_currentConfig.sequenceJson))
            {
                SSCamera.Instance.Initialized = false;
                // Autoplay with skipping enabled, in contrast to the goalkeeper sequence, which
                // disables skipping.
                SequenceMNG.Instance.Autoplay = true;
                SequenceMNG.Instance.GoalCinematic = goal;
                SequenceMNG.Instance.AutoplaySkipEnabled = true;

                TimeScaleHelper.Instance.EnableTimeInstantly();


                SequenceMNG.Instance.New();
                SequenceMNG.Instance.LoadJsonData(m_currentConfig.sequenceJson);
                SequenceMNG.Instance.SequenceType = m_currentConfig.playSequenceType;
                SequenceMNG.Instance.PostLoadSetup(m_currentConfig);

                SCEvents.Notify(SCEvents.SCEventTypes.SequenceLoaded);
            }
        }

        /// <summary>
        /// Always sets GoalCinematic true and disables autoplay skipping, otherwise the same steps
        /// as the cinematic path.
        /// </summary>
        private static IEnumerator LoadGoalkeeperSequence()
        {
            yield return m_coroutineLauncher.StartCoroutine(LoadMatch3DScenes(m_extraSceneToUnload));
            if (!string.IsNullOrEmpty(m_currentConfig.sequenceJson))
            {
                SSCamera.Instance.Initialized = false;
                SequenceMNG.Instance.Autoplay = true;
                SequenceMNG.Instance.GoalCinematic = true;
                SequenceMNG.Instance.AutoplaySkipEnabled = false;

                TimeScaleHelper.Instance.EnableTimeInstantly();


                SequenceMNG.Instance.New();
                SequenceMNG.Instance.LoadJsonData(m_currentConfig.sequenceJson);
                SequenceMNG.Instance.SequenceType = m_currentConfig.playSequenceType;
                SequenceMNG.Instance.PostLoadSetup(m_currentConfig);

                SCEvents.Notify(SCEvents.SCEventTypes.SequenceLoaded);
            }
        }

        /// <summary>
        /// Starts the transition only after the match scenes are ready, then pushes names and
        /// numbers from the config to MaterialConfigurer.
        /// </summary>
        private static IEnumerator LoadTransition(SCTransitionConfig config, string extraScene = null)
        {
            yield return m_coroutineLauncher.StartCoroutine(LoadMatch3DScenes(extraScene));

            MatchTransitionsMNG.Instance.LaunchTransition(config.transitionType, config.PlayerTeamAspectId, config.EnemyTeamAspectId, config.SkipSecondCutscene);

            // The name and number arrays are passed as given; this code does no length or null
            // checks on them.
            MaterialConfigurer.Instance.RenderNamesAndNumbers(config.PlayerTeamNames, config.PlayerTeamNumbers, config.OpponentTeamNames, config.OpponentTeamNumbers, config.PlayerTeamAspectId, config.EnemyTeamAspectId);
            MaterialConfigurer.Instance.SetTransitionNamesAndNumbers();
        }

        #endregion

        #region Scene loading

        /// <summary>
        /// Loads only the scenes that are missing and tracks whether any load happened. For
        /// example, with MatchArt already loaded and MatchGamePlay not, one load runs, sceneChanged
        /// becomes true and both events fire; with everything loaded it waits one frame and raises
        /// nothing.
        /// </summary>
        private static IEnumerator LoadMatch3DScenes(string extraScene = null)
        {
            var sceneChanged = false;
            // Overwritten even with null, which clears an extra scene recorded by an earlier
            // launch.
            m_extraSceneToUnload = extraScene;

            // Load art scene
            var artScene = SceneManager.GetSceneByName(MatchArtScene);
            // GetSceneByName returns a scene with isLoaded false when that scene is not loaded, so
            // this decides whether to load it.
            if (!artScene.isLoaded)
            {
                var asyncIter = SceneManager.LoadSceneAsync(MatchArtScene, LoadSceneMode.Additive);
                yield return asyncIter;
                sceneChanged = true;
            }

            // Load gameplay scene
            var gameplayScene = SceneManager.GetSceneByName(MatchGamePlayScene);
            if (!gameplayScene.isLoaded)
            {
                var asyncIter = SceneManager.LoadSceneAsync(MatchGamePlayScene, LoadSceneMode.Additive);
                yield return asyncIter;
                sceneChanged = true;
            }

            // Yielding a plain value such as 1 makes the coroutine resume on the next frame.
            yield return 1;

            if (!string.IsNullOrEmpty(extraScene))
            {
                if (!SceneManager.GetSceneByName(extraScene).isLoaded)
                {
                    var asyncIter = SceneManager.LoadSceneAsync(extraScene, LoadSceneMode.Additive);
                    yield return asyncIter;
                    sceneChanged = true;
                }
            }

            // Si se han modificado las escenas avisamos de que ha terminado la carga
            if (sceneChanged)
            {
                // Enable scene events
                SCEvents.Notify(SCEvents.SCEventTypes.LoadingFinished);

                // Wait scene to awake
                yield return 1;
                // Two frames let the newly loaded scenes run their startup code after
                // LoadingFinished before fog and the active scene change.
                yield return 1;

                // Linear fog from 0 to 1000 units, set only when some scene was loaded in this
                // call.
                RenderSettings.fogColor = new Color32(76, 95, 131, 255);
                RenderSettings.fogStartDistance = 0.0f;
                RenderSettings.fogEndDistance = 1000;
                RenderSettings.fogMode = FogMode.Linear;
                RenderSettings.fog = true;

                // The active scene receives objects created later, so MatchArt must be active
                // before the sequence is instantiated.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(MatchArtScene));

                // Wait to finish awake and set active scene
                yield return 1;

                // Match scenes are ready
                SCEvents.Notify(SCEvents.SCEventTypes.MatchLoadingFinished);
            }
        }

        /// <summary>
        /// Checks for the Training_LS and MatchGamePlay_LS singletons instead of scene state, and
        /// unlike the match loader it always sets TrainingArt active and raises LoadingFinished,
        /// with no fog change and no MatchLoadingFinished.
        /// </summary>
        private static IEnumerator LoadTraining3DScenes(string extraScene = null)
        {
            m_extraSceneToUnload = extraScene;

            // Launch scenes if not done yet
            if (Training_LS.Instance == null)
            {
                // Load art scene
                var asyncIter = SceneManager.LoadSceneAsync(TrainingArtScene, LoadSceneMode.Additive);
                yield return asyncIter;
            }

            if (MatchGamePlay_LS.Instance == null)
            {
                // Load gameplay scene
                var asyncIter = SceneManager.LoadSceneAsync(MatchGamePlayScene, LoadSceneMode.Additive);
                yield return asyncIter;
            }

            // Wait a frame
            yield return 1;

            // Load extra scene
            if (!string.IsNullOrEmpty(extraScene) && !SceneManager.GetSceneByName(extraScene).isLoaded)
            {
                var asyncIter = SceneManager.LoadSceneAsync(extraScene, LoadSceneMode.Additive);
                yield return asyncIter;
            }

            // Make training scene ready
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(TrainingArtScene));
            SCEvents.Notify(SCEvents.SCEventTypes.LoadingFinished);
        }

        /// <summary>
        /// The art and gameplay scenes are unloaded without checking whether they are loaded; only
        /// the extra scene is checked, and its name is kept after unloading.
        /// </summary>
        private static IEnumerator UnloadMatch3DScenes()
        {
            Debug.Log("UnloadMatch3DScenes");
            // Unload art scene
            var asyncIter = (!IsTraining) ? SceneManager.UnloadSceneAsync(MatchArtScene) : SceneManager.UnloadSceneAsync(TrainingArtScene);
            yield return asyncIter;

            // Unload gameplay scene
            asyncIter = SceneManager.UnloadSceneAsync(MatchGamePlayScene);
            yield return asyncIter;

            // Unload extra scene
            if (!string.IsNullOrEmpty(m_extraSceneToUnload))
            {
                if (SceneManager.GetSceneByName(m_extraSceneToUnload).isLoaded)
                {
                    asyncIter = SceneManager.UnloadSceneAsync(m_extraSceneToUnload);
                    yield return asyncIter;
                }
            }

            // The same event that signals match readiness after loading is raised here at the end
            // of unloading.
            SCEvents.Notify(SCEvents.SCEventTypes.MatchLoadingFinished);
        }

        /// <summary>
        /// When the scene is already loaded there is no yield, so the scene is made active and the
        /// callback runs during the LoadCharacterSelection call itself.
        /// </summary>
        private static IEnumerator LoadCharacterSelectionScene(System.Action callback)
        {
            if (!SceneManager.GetSceneByName(CharacterSelectionScene).isLoaded)
            {
                var asyncOp = SceneManager.LoadSceneAsync(CharacterSelectionScene, LoadSceneMode.Additive);
                yield return asyncOp;
            }

            // Make character selection scene ready
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(CharacterSelectionScene));

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// The callback is invoked even when the scene was not loaded.
        /// </summary>
        private static IEnumerator UnloadCharacterSelectionScene(System.Action callback)
        {
            if (SceneManager.GetSceneByName(CharacterSelectionScene).isLoaded)
            {
                var asyncOp = SceneManager.UnloadSceneAsync(CharacterSelectionScene);
                yield return asyncOp;
            }

            if (callback != null)
            {
                callback();
            }
        }

        #endregion

        // Enums, structures and callbacks

        #region Structs & Enums

        public enum SCSequenceDifficulty
        {
            /// <summary>
            /// Stored in SCSequenceConfig.DifficultyMode; nothing in this class reads it.
            /// </summary>
            NONE,
            CUSTOM,
            TUTORIAL,
            EASY,
            NORMAL,
            HARD,
            VERY_HARD,
            IMPOSSIBLE
        }

        /// <summary>
        /// LaunchSequence has branches for the first five values only.
        /// </summary>
        public enum SCSequenceType
        {
            PlayerGamePlay,
            TrainingGamePlay,
            GoalCinematic,
            MissedGoalCinematic,
            GoalkeeperSequence,
            Interlude,
            Tutorial
        }

        /// <summary>
        /// Passed unchanged to MatchTransitionsMNG.LaunchTransition through SCTransitionConfig.
        /// </summary>
        public enum SCTransitionType
        {
            HalfTime,
            ExtraTime,
            ExtraTimeHalfTime,
            PenaltyShootout,
            StartMatch,
            MatchEndVictory,
            MatchEndDraw,
            MatchEndDefeat
        }

        /// <summary>
        /// Serializable so Unity can store and show these values wherever the struct is used as a
        /// field.
        /// </summary>
        [System.Serializable]
        public struct SCPlayerSkills
        {
            public float Shoot;
            public float Effect;
            public float Freekicks;
            public float Anticipation;
            public float Speed;
        }

        /// <summary>
        /// Stored on SequenceMNG by the launch methods and also handed to TrainingPlay on the
        /// training path.
        /// </summary>
        public delegate void SequenceCallBack(SCSequenceResult result);

        /// <summary>
        /// Nothing in this class sets these fields; they reach callers through SequenceCallBack.
        /// </summary>
        public struct SCSequenceResult
        {
            public bool playerGoal; // El jugador ha marcado gol
            public bool heroGoal;   // El protagonista ha marcado gol?
            public bool heroPass;   // El protagonista ha pasado?
            public bool heroAssist; // El protagonista ha hecho asistencia de gol?
            public float PassesCounter;
            public bool outOfField;
            public bool trainingTargetHit;      //El jugador ha entrenado bien (se ha pasado por la diana)
            public bool trainingRingHit;        //El jugador ha entrenado bien (se ha pasado por el anillo (en las fases de anillos))
            public bool trainingTimeOut;        //El jugador ha fallado en el entrenamiento.
            public bool offside;                //El jugador ha marcado gol? teniendo en cuenta que lo ha hecho en situacion de fuera de juego
            public bool goalkeeperCatch;        //El portero ha atrapado el balon
            public bool topCorner;              //Esquina superior
            public bool bottomCorner;           //La esquina inferior
            public bool headerGoal;             //Gol de Cabeza
            public bool scissorKickGoal;        //Gol de tijera
            public bool volleyGoal;             //Gol de chilena
            public bool freekickGoal;           //Gol de falta
            public bool penaltyGoal;            //Gol de penalty
            public float goalDistance;          //Distancia del balón en el momento de chutar hasta la porteria
            public bool offTheWoodwork;         // Rebote en el travessano
        }

        /// <summary>
        /// Copied by value into the stored config, but the string and int arrays are references, so
        /// later changes to their elements are still seen.
        /// </summary>
        public struct SCSequenceConfig
        {
            public SCSequenceType sequenceType;
            public string sequenceJson;
            public SCTypes.SequenceType playSequenceType;
            public float maxReplayTime;

            public int PlayerTeamPower;
            public int EnemyTeamPower;

            public SCPlayerSkills PlayerSkills;

            public SCTypes.TipoEquipacion friendClothesType;
            public Color friendShirtColor1, friendShirtColor2, friendPantsColor;

            public SCTypes.TipoEquipacion enemyClothesType;
            public Color enemyShirtColor1, enemyShirtColor2, enemyPantsColor;

            public Color goalKeeperColor;

            public int friendShield;
            public int enemyShield;
            public bool randomShields;

            public int PlayerTeamAspectId;
            public int EnemyTeamAspectId;

            public AgentStyleAndColor PlayerAgentAspect;

            public bool ReplayEnabled;
            public bool useTimeStop;
            public SCSequenceDifficulty DifficultyMode;
            public bool skipGoalReplay;
            public bool skipCelebration;
            public bool drawShootZone;
            public bool unskippableGoalReplay;
            public bool skipSlowmo;

            public string[] PlayerTeamNames;
            public string[] OpponentTeamNames;
            public int[] PlayerTeamNumbers;
            public int[] OpponentTeamNumbers;

            /// <summary>
            /// As a struct method this changes only the variable it is called on; calling it on the
            /// value returned by CurrentSequenceConfig changes a copy, not the stored config.
            /// </summary>
            public void SetShields(int allyShield, int enemyShield, bool useAsRandomSeed = true)
            {
                this.friendShield = allyShield;
                this.enemyShield = enemyShield;
                this.randomShields = useAsRandomSeed;
            }
        }

        /// <summary>
        /// Not kept in static state; LaunchTransition passes it straight to its coroutine.
        /// </summary>
        public struct SCTransitionConfig
        {
            public SCTransitionType transitionType;
            public int PlayerTeamAspectId;
            public int EnemyTeamAspectId;
            public bool SkipSecondCutscene;
            public string[] PlayerTeamNames;
            public string[] OpponentTeamNames;
            public int[] PlayerTeamNumbers;
            public int[] OpponentTeamNumbers;
        }

        #endregion
    }

    /// <summary>
    /// Empty MonoBehaviour that exists only so the hidden dummy GameObject has a component that can
    /// run coroutines.
    /// </summary>
    public class CoroutineHelper : MonoBehaviour
    {
    }
}
