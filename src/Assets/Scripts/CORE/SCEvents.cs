/*
 * Static event bus: code anywhere subscribes parameterless callbacks to an SCEventTypes value, and
 * any caller broadcasts that value with Notify. Each event owns one multicast delegate in
 * m_callbacks, seeded with a no-op so it never starts empty. Callbacks subscribed with once are
 * also listed in m_callbacksToCallOnce and stripped from the delegate right after their first
 * Notify. Subscribe must run at least once before ClearEvent, because the dictionary is only
 * created there; Notify and Unsubscribe just skip when it is missing.
 */
using Telvano.Debugging;


public class SCEvents 
{

    public delegate void SCDelegate();

    public enum SCEventTypes
    {
        BallReadyToLaunch,
        BallLaunched,
        BallCollided,
        BallGoal,
        BallSwipeFailed,
        AutoplaySkip,
        BallOut,
        Offside,
        BallLost,
        ExecuteActionPoint,
        ExecuteControlPoint,
        PlaySequenceFailed,
        SequenceLoaded,
        TrainingLaunched,
        TrainingBallLaunch,
        TrainingBallGoal,
        TrainingBallOut,
        TrainingScoreChanged,
        TrainingVictory,
        TrainingFail,
        TrainingRestart,
        LoadingFinished,
        MatchLoadingFinished,
        SequenceEnd,
        GoalkeeperCatch,
        ReplayTimeStart,
        ReplayTimeOut,
        GoalReplayFinished,
        RetryRewindFinished,
        AttackAgentBallCatch,
        AttackAgentShoot,
        MatchStart,
        MatchHalfTime,
        MatchExtraTimeStart,
        MatchExtraTimeHalfTime,
        MatchPenaltyShootout,
        MatchEnd,
        TransitionEnd,
        MatchStartTransitionEnd,
        MatchHalfTimeTransitionEnd,
        MatchEndTransitionEnd,
        AgentControl,
        AgentInterceptionKick,
        ShootSimulationFinished,
        SequenceVictory,
        TargetHit,
        TargetHitSound,
        LaunchRetry,
        CharacterSelected,
        BallCollidedGround,
        BallCollidedPost,
        BallCollidedGoalkeeper,
        BallCollidedTrainingWall,
        BallCollidedTrainingBarrier,
        BallCollidedNet,
        BallSwipeSuccessTutorial,
        BallSwipeFailedTutorial,
        MinigamePreStart,
        FightMinigameStarted,
        FightMinigameFirstTap,
        FightMinigameTutorialStart,
        FightMinigameTutorialEnd,
        GoalkeeperMinigameStart,
        GoalkeeperMinigameTouchFinished,
        GoalkeeperMinigameCompleted,
        GoalkeeperMinigameTutorialStart,
        GoalkeeperMinigameTutorialCompleted,
        TimeOff,
        TimeOn
    }

    /// <summary>
    /// One multicast delegate per event. Init fills a key for every enum value, so the indexers
    /// below never miss.
    /// </summary>
    private static System.Collections.Generic.Dictionary<SCEventTypes, SCDelegate> m_callbacks;
    /// <summary>
    /// Per event, the callbacks to drop after the next Notify. The dictionary is created lazily on
    /// the first once subscription, and its keys are added on demand.
    /// </summary>
    private static System.Collections.Generic.Dictionary<SCEventTypes, System.Collections.Generic.HashSet<SCDelegate>> m_callbacksToCallOnce;

    private static void Init()
    {
        m_callbacks = new System.Collections.Generic.Dictionary<SCEventTypes, SCDelegate>();
        // The no-op lambda keeps each delegate non-null, so += and invocation work even before any
        // real subscriber exists.
        foreach (SCEventTypes eventType in System.Enum.GetValues(typeof(SCEventTypes)))
            m_callbacks[eventType] = () => { };
    }

    public static void Subscribe(SCEventTypes eventType, SCDelegate callback, bool once = false)
    {
        // por si acaso Init no se llamo donde toca.
        if (m_callbacks == null) Init();

        // A callback added twice is invoked twice per Notify; -= removes one copy at a time.
        m_callbacks[eventType] += callback;

        // si nos han pedido ser notificados solo una vez, eso hay que guardarlo en otro diccionario
        if (once)
        {
            if (m_callbacksToCallOnce == null)
                m_callbacksToCallOnce = new System.Collections.Generic.Dictionary<SCEventTypes, System.Collections.Generic.HashSet<SCDelegate>>();

            if (!m_callbacksToCallOnce.ContainsKey(eventType))
                m_callbacksToCallOnce.Add(eventType, new System.Collections.Generic.HashSet<SCDelegate>());

            // The callback stays in m_callbacks as well; this set only marks it for removal once
            // the next Notify has invoked it.
            m_callbacksToCallOnce[eventType].Add(callback);
        }
    }

    public static void Unsubscribe(SCEventTypes eventType, SCDelegate callback)
    {
        if (m_callbacks != null)
        {
            // Removing a callback that is not subscribed leaves the delegate unchanged.
            m_callbacks[eventType] -= callback;
            Debugger.Log("SCEVENTS", "[" + eventType + " borrado de m_callbacks]");
        }
        if (m_callbacksToCallOnce != null && m_callbacksToCallOnce.ContainsKey(eventType))
        {
            m_callbacksToCallOnce[eventType].Remove(callback);
            Debugger.Log("SCEVENTS", "[" + eventType + " borrado de m_callbacksToCallOnce]");
        }
    }

    public static void Notify(SCEventTypes eventType)
    {
        if (m_callbacks != null)
        {
            // Delegates are immutable, so callbacks that subscribe or unsubscribe during this call
            // only affect the next Notify. An exception thrown by a callback stops the remaining
            // callbacks and skips the once-cleanup below.
            if (m_callbacks[eventType] != null)
                m_callbacks[eventType]();

            if (m_callbacksToCallOnce != null && m_callbacksToCallOnce.ContainsKey(eventType))
            {
                // Removal runs after invocation, so once-callbacks fire on exactly this Notify.
                // The copy lets the second loop remove entries without changing the set that the
                // first loop is enumerating.
                System.Collections.Generic.HashSet<SCDelegate> callbacksAlreadyCalled = new System.Collections.Generic.HashSet<SCDelegate>();
                // aqui mismo vamos a desuscribir a los que queremos que 
                // sean llamados solo una vez 
                foreach (SCDelegate callback in m_callbacksToCallOnce[eventType])
                {
                    m_callbacks[eventType] -= callback;
                    callbacksAlreadyCalled.Add(callback);
                }
                foreach (SCDelegate callback in callbacksAlreadyCalled)
                {
                    // aqui descartamos los que se han llamado, para que no puedan volver a ser llamados.
                    m_callbacksToCallOnce[eventType].Remove(callback);
                }
            }
        }
        Debugger.Log("SCEVENTS", "[" + eventType + " notificado]");
    }

    /// <summary>
    /// Replaces every subscriber with a fresh no-op. Entries in m_callbacksToCallOnce stay; the
    /// next Notify tries to remove them from the delegate, which changes nothing, and then drops
    /// them.
    /// </summary>
    public static void ClearEvent(SCEventTypes eventType)
    {
        m_callbacks[eventType] = () => { };
    }

}
