/*
 * Runs the AI side of a soccer play sequence. It builds the attacking and defending agent arrays
 * from the sequence's team transforms and tracks which agent holds the ball and which last held
 * it. While the ball travels along a path or moves freely, a coroutine picks one chasing attacker
 * and one chasing defender, then decides which of them becomes TheChosenOne. Interception
 * candidate points arrive from outside through the Set...Candidates and Set...SelectedPoint
 * methods and are post-processed here, which can move the attacker to a better point or give it
 * hyper speed. Init must run before most members, because it fills the agent arrays and subscribes
 * once to replay save/restore callbacks and to the game events that stop chasing, celebrate goals,
 * release the wall and halt the AI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using Telvano.SoccerCORE;
using Telvano.SS.Ball;
using Telvano.Debugging;
using Telvano.TimeManagement;
using Telvano.SS.CameraSystem;
using static Telvano.SS.Ball.BallController;
using static Telvano.SoccerCORE.SoccerCore;

namespace Telvano.SS.AI
{
    public class AIManager : MonoBehaviour
    {
        /// <summary>
        /// Lazy singleton: Awake normally sets the instance, but an access before Awake searches
        /// the scene instead; the result is null when no AIManager exists.
        /// </summary>
        public static AIManager Instance 
        {
            get {
                if (s_instance == null)
                {
                    s_instance = GameObject.FindObjectOfType<AIManager>();
                }

                return s_instance;
            }
        }

        private static AIManager s_instance;
        /// <summary>
        /// Margin in world z that an attacker must stand beyond the deepest defender to be flagged
        /// offside; GetCandidateFirstDefenseAgents also uses the same 0.25 as an interpolation
        /// fraction.
        /// </summary>
        private const float OFFSIDE_DISTANCE = 0.25f;

        /// <summary>
        /// Found in Start and initialised in Init, so a PorteroIA must exist in the scene before
        /// Init is called.
        /// </summary>
        public PorteroIA EnemyGoalkeeper { get; private set; }
        /// <summary>
        /// Current defending chaser, chosen by the chasing coroutine and cleared by
        /// StopInterceptionCheck, ClearChasers and a replay restore.
        /// </summary>
        public Agent ChasingDefender { get; private set; }
        public Agent PreviousChasingDefender { get; private set; }
        /// <summary>
        /// Current attacking chaser; Init seeds it with the sequence's start agent before any
        /// chasing check has run.
        /// </summary>
        public Agent ChasingAttacker { get; private set; }
        public Agent PreviousChasingAttacker { get; private set; }
        
        /// <summary>
        /// Keeps repeated Init calls from adding the same event and replay handlers more than once.
        /// </summary>
        bool m_subscribed = false;

        /// <summary>
        /// Snapshot written on every replay save; restore reads back the holder, last holder and
        /// tackling agent but sets both chasers to null instead of the saved ones.
        /// </summary>
        [Serializable]
        public struct AIManagerState
        {
            public Agent AgentWithBall;
            public Agent LastAgentWithBall;
            public Agent ChasingDefender;
            public Agent ChasingAttacker;
            public Agent CurrentlyTacklingAgent;
        }

        /// <summary>
        /// Set only through SetAgentTackling; IsSomeoneTackling reports whether it is non-null, and
        /// it is saved and restored with the replay state.
        /// </summary>
        private Agent m_tacklingAgent;
        /// <summary>
        /// Compared against the Android cap in ShouldEnableOffCameraAnimation and reset to zero by
        /// DisableOffCameraAnimation.
        /// </summary>
        private int m_AgentsOffCameraAnimation;

        /// <summary>
        /// Incremented on every CheckChasingAgents call and decremented when StopInterceptionCheck
        /// actually stops a running check.
        /// </summary>
        public int CheckChasingAgentsCounter;

        public ActionsManager ActionManager;
		public Transform GoalCenterReference;
        public Collider GoalCollider;
        /// <summary>
        /// Set by NotifyBallReceived and cleared by SetLastAgentWithBall when this same agent
        /// releases the ball.
        /// </summary>
        public Agent AgentWithBall;
		/// <summary>
		/// Previous holder: it is excluded from chaser candidates, becomes the receiver's
		/// WhoPassedMe, and Celebration treats it as the scorer.
		/// </summary>
		public Agent LastAgentWithBall;
        public GameObject InterceptionKickHelperGo;
        public GameObject OffsetGO;
        /// <summary>
        /// Reset to false by Init.
        /// </summary>
        public bool SequenceBreak = false;
        /// <summary>
        /// Set true at the end of a full Init and set false again when the SequenceEnd event
        /// reaches StopAI.
        /// </summary>
        public bool IsReady = false;

        /// <summary>
        /// Filled by Init from the children of the team transforms; every loop over these arrays
        /// assumes Init has already run.
        /// </summary>
        private Agent[] m_attackAgents;
        private Agent[] m_defenseAgents;
        /// <summary>
        /// Backing field for TheChosenOne; the DEBUG methods write it directly, so those changes do
        /// not reach the camera.
        /// </summary>
        private Agent m_chosenOne;

        /// <summary>
        /// Each assignment, including null, is forwarded to SSCamera.OnChoosenOne, so the camera
        /// follows every change of the chosen agent.
        /// </summary>
        public Agent TheChosenOne { get { return m_chosenOne; }
                                    set {
                                        m_chosenOne = value;
                                        SSCamera.Instance.OnChoosenOne(TheChosenOne);
                                    }
        }

        public bool IsSomeoneTackling { get { return m_tacklingAgent != null; } }

        //Interception parameters
        public BallPoint? AttackerInterceptPoint;
        public BallPoint? DefenderInterceptPoint;

        /// <summary>
        /// World-space field rectangle on the XZ plane, computed once in Start by SetUpFieldBounds
        /// and read by IsPointInsideField.
        /// </summary>
        [HideInInspector]
        public float FieldBoundsMaxX;
        [HideInInspector]
        public float FieldBoundsMinX;
        [HideInInspector]
        public float FieldBoundsMaxZ;
        [HideInInspector]
        public float FieldBoundsMinZ;

        //Chasing Agents based on Ball Movement
        private Coroutine m_chasingAgentsCheck = null;

        /// <summary>
        /// Set by the AutoplaySkip event and cleared by Init; while it is set, Celebration does
        /// nothing.
        /// </summary>
        private bool m_autoplaySkip = false;

        //Recording
        private AIManagerState m_savedState;

        //Post-Process Intercept
        public bool InterceptPostProcessed = false;
        /// <summary>
        /// True when PostProcessCandidatePoints replaced the attacker's candidate point, so the
        /// attacker has to take the new point.
        /// </summary>
        public bool AttackerNeedChanges = false;
        /// <summary>
        /// Arrays handed in by SetAttackerInterceptionCandidates and
        /// SetDefenderInterceptionCandidates; they are stored by reference, not copied.
        /// </summary>
        private BallPoint[] m_attackerProcessedPoints = null;
        private BallPoint[] m_defenderProcessedPoints = null;
        /// <summary>
        /// Candidate points chosen first for each side; post-processing only runs once both are
        /// set.
        /// </summary>
        private BallPoint? m_attackerCandidatePoint = null;
        private BallPoint? m_defenderCandidatePoint = null;
        /// <summary>
        /// One-shot flag: the next PostProcessCandidatePoints call marks itself done without
        /// changes and clears it.
        /// </summary>
        private bool m_skipPostProcessing = false;

        public BallPoint[] AttackerProcessedPoints { get { return m_attackerProcessedPoints; } }
        public BallPoint[] DefenderProcessedPoints { get { return m_defenderProcessedPoints; } }
        

        /// <summary>
        /// Registers this component as the singleton, so Instance needs no scene search once Awake
        /// has run.
        /// </summary>
        private void Awake()
        {
            s_instance = this;
        }

        // Use this for initialization
        private void Start()
        {
            // The bounds depend only on the AgentLimit object, so they are computed once per scene
            // load.
            SetUpFieldBounds();
            EnemyGoalkeeper = FindObjectOfType<PorteroIA>();
        }
        /// <summary>
        /// Prepares a sequence: seeds the attacking chaser, initialises the goalkeeper, builds and
        /// initialises both team arrays, initialises the ActionManager and subscribes the event
        /// handlers once.
        /// </summary>
        public void Init()
        {

            // When a TrainingAgent instance exists, Init stops here, so the arrays, subscriptions
            // and IsReady stay as they were.
            if (TrainingAgent.Instance != null)
            {
                return;
            }

            Debugger.Log("AI_MANAGER", "Init()");

            SequenceBreak = false;
            AgentWithBall = null;
            // The agent that starts the sequence is the first chasing attacker, before any chasing
            // check runs.
            ChasingAttacker = SequenceMNG.Instance.StartAgent.GetComponent<Agent>();

            EnemyGoalkeeper.Init();

            Transform attackTeam = SequenceMNG.Instance.GetAttackTeam();
            Transform defenseTeam = SequenceMNG.Instance.GetDefenseTeam();

                // Each array is sized by the team's child count and each child is expected to
                // carry an Agent component, which gets its own Init.
                m_attackAgents = new Agent[attackTeam.childCount];

                m_defenseAgents = new Agent[defenseTeam.childCount];

            if (attackTeam)
            {
                for (int i = 0; i < attackTeam.childCount; i++)
                {
                    m_attackAgents[i] = attackTeam.GetChild(i).GetComponent<Agent>();
                    m_attackAgents[i].Init();
                }
            }

            if (defenseTeam)
            {
                for (int i = 0; i < defenseTeam.childCount; i++)
                {
                    m_defenseAgents[i] = defenseTeam.GetChild(i).GetComponent<Agent>();
                    m_defenseAgents[i].Init();
                }
            }

            // The ActionManager is initialised after both teams exist.
            ActionManager.Init();

            // Handlers are added only on the first Init; OnDestroy removes them.
            if (!m_subscribed)
            {
                m_subscribed = true;
                ReplayMNG.Instance.OnSaveStateAllCallback += OnSaveAIManagerState;
                ReplayMNG.Instance.OnRestoreStateAllCallback += OnRestoreAIManagerState;
                // CheckOffside runs on every replay save, so offside flags are recomputed at each
                // saved state.
                ReplayMNG.Instance.OnSaveStateAllCallback += CheckOffside;

                // BallGoal triggers two handlers here: the celebration and StopInterceptionCheck.
                SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, Celebration);
                SCEvents.Subscribe(SCEvents.SCEventTypes.AutoplaySkip, OnAutoplaySkip);

                //Subscribe Stop Chasing Agents
                SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, StopInterceptionCheck);
                SCEvents.Subscribe(SCEvents.SCEventTypes.BallOut, StopInterceptionCheck);
                SCEvents.Subscribe(SCEvents.SCEventTypes.GoalkeeperCatch, StopInterceptionCheck);
                // Each launch releases defenders that are part of a wall so they may intercept.
                SCEvents.Subscribe(SCEvents.SCEventTypes.BallLaunched, StopWall);
                SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceEnd, StopAI);
            }

            // The autoplay skip flag is cleared here, so celebrations come back for the new
            // sequence.
            IsReady = true;
            m_autoplaySkip = false;
        }

        /// <summary>
        /// Converts the AgentLimit rectangle, which is relative to its transform, into world
        /// bounds; Limit.x and width map to world X, Limit.y and height to world Z.
        /// </summary>
        private void SetUpFieldBounds()
        {

            AgentLimit aLimit = FindObjectOfType<AgentLimit>();

            // Example: transform at (0,0,10) with Limit x=-30, y=-5, width=60, height=50 gives X
            // in [-30,30] and Z in [5,55].
            FieldBoundsMaxX= aLimit.transform.position.x + aLimit.Limit.x + aLimit.Limit.width;
            FieldBoundsMinX = aLimit.transform.position.x + aLimit.Limit.x;
            FieldBoundsMaxZ = aLimit.transform.position.z + aLimit.Limit.y + aLimit.Limit.height;
            FieldBoundsMinZ = aLimit.transform.position.z + aLimit.Limit.y;
        }

        /// <summary>
        /// Picks base stats by launch mode. In the editor launcher, the player uses its own skills,
        /// other attackers use playerTeamPower and defenders use enemyTeamPower. In autoplay,
        /// everyone gets 0.75 on all five stats and playerSkills is ignored. Otherwise the editor
        /// layout applies, except that a tutorial match gives the player 1 on every stat.
        /// </summary>
        public void ConfigureAgentsStats(int playerTeamPower, int enemyTeamPower, SCPlayerSkills playerSkills)
        {
            if (IsSCEditorLauncher)
            {
                var player = SequenceMNG.Instance.PlayerAgent.GetComponent<AgentStats>();
                player.InitBaseStats(playerSkills.Shoot, playerSkills.Effect, playerSkills.Freekicks, playerSkills.Anticipation, playerSkills.Speed);

                foreach (GameObject agent in SequenceMNG.Instance.AttackAgents)
                {
                    // Comparing GameObjects keeps the player's skill-based stats from being
                    // overwritten by the team power.
                    if (agent != SequenceMNG.Instance.PlayerAgent)
                    {
                        agent.GetComponent<AgentStats>().InitBaseStats(playerTeamPower);
                    }
                }

                foreach (GameObject agent in SequenceMNG.Instance.DefenseAgents)
                {
                    agent.GetComponent<AgentStats>().InitBaseStats(enemyTeamPower);
                }
            }
            else if (SequenceMNG.Instance.Autoplay)
            {
                foreach (GameObject agent in SequenceMNG.Instance.AttackAgents)
                {
                    // The player agent is among the attack agents here, so in autoplay it also
                    // gets the flat 0.75 values.
                    agent.GetComponent<AgentStats>().InitBaseStats(0.75f, 0.75f, 0.75f, 0.75f, 0.75f);
                }

                foreach (GameObject agent in SequenceMNG.Instance.DefenseAgents)
                {
                    agent.GetComponent<AgentStats>().InitBaseStats(0.75f, 0.75f, 0.75f, 0.75f, 0.75f);
                }
            }
            else
            {
                var player = SequenceMNG.Instance.PlayerAgent.GetComponent<AgentStats>();
                if(IsTutorialMatch)
                {
                    player.InitBaseStats(1f, 1f, 1f, 1f, 1f);
                }
                else
                {
                    player.InitBaseStats(playerSkills.Shoot, playerSkills.Effect, playerSkills.Freekicks, playerSkills.Anticipation, playerSkills.Speed);
                }

                foreach (GameObject agent in SequenceMNG.Instance.AttackAgents)
                {
                    if(agent != SequenceMNG.Instance.PlayerAgent)
                    {
                        agent.GetComponent<AgentStats>().InitBaseStats(playerTeamPower);
                    }                    
                }

                foreach (GameObject agent in SequenceMNG.Instance.DefenseAgents)
                {
                    agent.GetComponent<AgentStats>().InitBaseStats(enemyTeamPower);
                }
            }
        }

        /// <summary>
        /// Llamado por la pelota cuando un jugador atrapa el balón.
        /// </summary>
        /// <param name="agent"></param>
        public void NotifyBallReceived(Agent agent)
        {
            // The null check only changes the log text; the steps after it use agent without a
            // check.
            if(agent)
            {
                Debugger.Log("AI_MANAGER", "NotifyBallReceived-> " + agent.name);
            }
            else
            {
                Debugger.Log("AI_MANAGER", "NotifyBallReceived-> AGENT IS NULL!!!");
            }

            // When an attacker receives the ball, the previous holder's last action and control
            // points are cleared.
            if(LastAgentWithBall != null && agent.AgentType == SCTypes.AgentType.Atacante)
            {
                LastAgentWithBall.LastExecutedActionPoint = null;
                LastAgentWithBall.LastExecutedControlPoint = null;
            }

            // This must happen before AgentWithBall changes, because LastAgentWithBall is not
            // updated in this method and still names the passer.
            agent.WhoPassedMe = LastAgentWithBall;

            AgentWithBall = agent;
            Debugger.Log("MATCH", "OnAgentCatch event called.");
            // The attacker-catch event is raised only for attacking agents; defenders catch
            // without notifying.
            if (AgentWithBall != null && agent.AgentType == SCTypes.AgentType.Atacante)
            {
                SCEvents.Notify(SCEvents.SCEventTypes.AttackAgentBallCatch);
            }
            // A catch ends chasing: the check coroutine stops and both chasers are reset and
            // cleared.
            StopInterceptionCheck();

            EnemyGoalkeeper.RecuperarPosicion();
        }

        /// <summary>
        /// Llamado por la ball cuando se suelta el balon
        /// </summary>
        public void SetLastAgentWithBall(Agent agent)
        {
            // Acts only when the releasing agent is the recorded holder, so a release from any
            // other agent is ignored.
            if (AgentWithBall == agent)
            {
                if (agent)
                {
                    Debugger.Log("AI_MANAGER", "NotifyAgentWithoutBall-> " + agent.name);
                }
                else
                {
                    Debugger.Log("AI_MANAGER", "NotifyAgentWithoutBall-> AGENT IS NULL!!!");
                }
                LastAgentWithBall = AgentWithBall;
                AgentWithBall = null;
            }
        }

 

        /// <summary>
        /// Attackers standing where ShootZone.CheckPoint returns 0 get their interaction plane
        /// disabled; the others get it enabled, except the ball holder, whose plane keeps its
        /// current state.
        /// </summary>
        public void UpdateInteractionPlanes()
        {

            foreach (var g in m_attackAgents)
            {

                if (BallController.Instance.ShootZone.CheckPoint(g.transform.position) == 0)
                {
                    g.EnableInteractionPlane(false);
                }
                else if (g != AgentWithBall)
                {
                    g.EnableInteractionPlane(true);
                }   
            }
        }

        /// <summary>
        /// Check the agents who is chasing the ball. It keeps chasing it until the ball is catch or it's final
        /// </summary>
        public void CheckChasingAgents()
        {
            CheckChasingAgentsCounter++;
            // During training the counter still goes up, but no check is started.
            if(TrainingAgent.Instance != null)
            {
                return;
            }
            ResetPostProcessing();
            // With no defenders there is no defender point to compare against, so the next
            // post-processing call is flagged to mark itself done without changes.
            if (m_defenseAgents.Length == 0) {
                
                Instance.SetSkipInterceptPostProcessing();
            }

            // The handle is kept so that StopInterceptionCheck can stop this coroutine.
            m_chasingAgentsCheck = StartCoroutine(ChasingAgentsCheck());
        }

        /// <summary>
        /// Marks attackers offside by comparing them with the defender of highest z; with an empty
        /// defense array no flag is touched.
        /// </summary>
        private void CheckOffside()
        {
            if (m_defenseAgents.Length > 0)
            {
                int curentDefensor = 0;

                // Finds the defender with the highest z, scanning from index 1 against the current
                // best; on equal z the earlier defender is kept.
                for (int i = 1; i < m_defenseAgents.Length; i++)
                {
                    Vector3 position = m_defenseAgents[i].transform.position;

                    if (position.z > m_defenseAgents[curentDefensor].transform.position.z)
                    {
                        curentDefensor = i;
                    }
                }

                float defensorLine = m_defenseAgents[curentDefensor].transform.position.z;

                // An attacker is flagged only when it is in positive z, ahead of the ball in z,
                // and more than OFFSIDE_DISTANCE past the line. Example: line at 14 and ball at 8:
                // z 14.3 is offside (0.3 > 0.25), z 14.2 is not.
                for (int i = 0; i < m_attackAgents.Length; i++)
                {
                    if (m_attackAgents[i].transform.position.z > 0)
                    {
                        if (m_attackAgents[i].transform.position.z > BallController.Instance.CurrentBallPosition().z)
                        {
                            if ((m_attackAgents[i].transform.position.z - defensorLine) > OFFSIDE_DISTANCE)
                            {
                                m_attackAgents[i].IsInOffside = true;
                                continue;
                            }
                        }
                    }
                    m_attackAgents[i].IsInOffside = false;
                }
            }
        }

        /// <summary>
        /// Called on ball catch, goal, ball out and goalkeeper catch. It stops a running check,
        /// then resets and clears both chasers; ResetChaser ignores nulls, so this also works when
        /// no check is running.
        /// </summary>
        public void StopInterceptionCheck()
        {

            if (m_chasingAgentsCheck != null)
            {
                CheckChasingAgentsCounter--;
                StopCoroutine(m_chasingAgentsCheck);
                m_chasingAgentsCheck = null;
            }


            ResetChaser(ChasingAttacker);
            ChasingAttacker = null;
            ResetChaser(ChasingDefender);
            ChasingDefender = null;
        }

        /// <summary>
        /// Every 0.2 real-time seconds, unaffected by time scale, this re-picks the chasers while
        /// the ball moves in Path or Free mode and then decides the chosen one. It runs until
        /// StopInterceptionCheck stops it.
        /// </summary>
        private IEnumerator ChasingAgentsCheck()
        {

            while (true)
            {
                if (BallController.Instance.Ball.MovementMode == BallMovementMode.Path || BallController.Instance.Ball.MovementMode == BallMovementMode.Free)
                {
                    Agent newAttacker = null;
                    Agent newDefensor = null;

                    Vector3 target = Vector3.zero;
                    Vector3 point = Vector3.Lerp(BallController.Instance.PathStartPoint, BallController.Instance.GetRelevantBallPosition(), 0.90f);
                    // Takes the nearest eligible attacker to the ball's relevant position;
                    // filtering and sorting are described in GetAttackAgentsSortedByDistance.
                    newAttacker = GetAttackAgentsSortedByDistance(BallController.Instance.GetRelevantBallPosition())[0];
                    if (m_defenseAgents.Length > 0)
                    {
                        // A defender standing near the ball's line of travel is preferred;
                        // otherwise the nearest eligible defender is taken.
                        newDefensor = GetCandidateFirstDefenseAgents();
                        if (!newDefensor)
                        {
                            newDefensor = GetCandidateDefenseAgents(BallController.Instance.GetRelevantBallPosition())[0];
                        }
                    }

                    target = BallController.Instance.GetRelevantBallPosition();

                    // The current attacking chaser is kept unless it has processed its
                    // interception, or a different attacker is nearer by more than the threshold.
                    // The threshold is compared with the difference of squared distances: current
                    // 25 and new 9 differ by 16, so a threshold of 10 causes a swap.
                    if (ChasingAttacker != null)
                    {
                        float newAttackerDist = (newAttacker.transform.position - target).sqrMagnitude;
                        float previousAttackerDist = (ChasingAttacker.transform.position - target).sqrMagnitude;
                        // An attacker chasing an interception kick is never swapped out by this
                        // check.
                        if (!ChasingAttacker.ChasingInterceptionKick)
                        {
                            if (ChasingAttacker.InterceptionProcessed || (newAttacker != ChasingAttacker && newAttackerDist < previousAttackerDist && Mathf.Abs(newAttackerDist - previousAttackerDist) > SCPublicParams.Instance.INTERCEPT_TRESHOLD_DISTANCE))
                            {
                                Debugger.Log("AI_MANAGER", "Nuevo chaser atacante -> " + newAttacker.name + " - target: " + target);

                                ResetChaser(ChasingAttacker);
                                ChasingAttacker = newAttacker;
                            }
                        }
                    }
                    else {
                        if (ChasingAttacker == null)
                        {
                            ResetChaser(newAttacker);
                        }
                        ChasingAttacker = newAttacker;
                    }
                    // IK is enabled on the chaser at every pass, whether it is new or kept.
                    ChasingAttacker.EnableIK(true);


                    // The defending chaser follows the same swap rule as the attacker, but without
                    // the interception-kick exemption.
                    if (ChasingDefender != null && m_defenseAgents.Length > 0)
                    {
                        float newDefenderDist = (newDefensor.transform.position - target).sqrMagnitude;
                        float previousDefenderDist = (ChasingDefender.transform.position - target).sqrMagnitude;
                        if (ChasingDefender.InterceptionProcessed || (newDefensor != ChasingDefender && newDefenderDist < previousDefenderDist && Mathf.Abs(newDefenderDist - previousDefenderDist) > SCPublicParams.Instance.INTERCEPT_TRESHOLD_DISTANCE))
                        {
                            Debugger.Log("AI_MANAGER", "Nuevo chaser defensor -> " + newDefensor.name + " - target: " + target);

                            ResetChaser(ChasingDefender);
                            ChasingDefender = newDefensor;
                        }
                    }
                    else {
                        if (ChasingDefender == null)
                        {
                            ResetChaser(newDefensor);
                        }
                        ChasingDefender = newDefensor;
                    }

                    if (ChasingDefender != null)
                    {
                        ChasingDefender.EnableIK(true);
                    }

                    // Waits frame by frame until both chasers report IsIntercepting; if either
                    // chaser is null there is no wait.
                    while (ChasingAttacker != null && ChasingDefender != null && (!ChasingAttacker.IsIntercepting || !ChasingDefender.IsIntercepting))
                    {
                        yield return null;
                    }

                    // Both branches call SetChosenOne; with no defender, its first case picks the
                    // attacker. The choice is redone on every pass.
                    if (ChasingAttacker != null && ChasingDefender != null)
                    {
                        SetChosenOne();
                    }
                    else if (ChasingAttacker != null)
                    {
                        SetChosenOne();
                    }
                }
                // Sleeping in real time keeps the check rate fixed during slow motion.
                yield return new WaitForSecondsRealtime(0.2f);
            }
        }

        /// <summary>
        /// Puts every agent of both teams into the REWINDING state.
        /// </summary>
        public void SetAgentsRewinding()
        {
            foreach (var agent in m_attackAgents)
            {
                agent.SetAgentState(Agent.AgentStatus.REWINDING);
            }

            foreach (var agent in m_defenseAgents)
            {
                agent.SetAgentState(Agent.AgentStatus.REWINDING);
            }
        }

        /// <summary>
        /// Registered on the replay save callback; it records holder, last holder, chasers and
        /// tackling agent into m_savedState.
        /// </summary>
        public void OnSaveAIManagerState()
        {
            Debugger.Log("AI_MANAGER", "AIManager state saved.");
            m_savedState = new AIManagerState();
            m_savedState.AgentWithBall = this.AgentWithBall;
            m_savedState.LastAgentWithBall = this.LastAgentWithBall;
            m_savedState.ChasingAttacker = this.ChasingAttacker;
            m_savedState.ChasingDefender = this.ChasingDefender;
            m_savedState.CurrentlyTacklingAgent = m_tacklingAgent;

            if(AgentWithBall)
            {
                Debugger.Log("AI_MANAGER", "...AgentWithBall -> " + m_savedState.AgentWithBall.name);
            }
            if(LastAgentWithBall)
            {
                Debugger.Log("AI_MANAGER", "...LastAgentWithBall -> " + m_savedState.LastAgentWithBall.name);

            }
        }

        /// <summary>
        /// AI should check chasers again, so clear them
        /// </summary>
        public void ClearChasers()
        {
            ChasingAttacker = null;
            ChasingDefender = null;
        }

        /// <summary>
        /// Registered on the replay restore callback. It leaves chasers null so the next check
        /// picks them again, clears the chosen one (the camera is told about null) and drops any
        /// post-processing candidates.
        /// </summary>
        public void OnRestoreAIManagerState()
        {
            Debugger.Log("AI_MANAGER", "AIManager state restored...");
            AgentWithBall = m_savedState.AgentWithBall;
            LastAgentWithBall = m_savedState.LastAgentWithBall;
            ChasingAttacker = null;
            ChasingDefender = null;
            m_tacklingAgent = m_savedState.CurrentlyTacklingAgent;

            ClearChosenOne();
            ResetInterceptPostProcess();

            if(AgentWithBall)
            {
                Debugger.Log("AI_MANAGER", "...AgentWithBall -> " + AgentWithBall.name);
            }
            if(LastAgentWithBall)
            {
                Debugger.Log("AI_MANAGER", "...LastAgentWithBall -> " + LastAgentWithBall.name);
            }
        }

        /// <summary>
        /// Disables the behaviour tree of every defender and attacker; EnableAllBehaviourTrees is
        /// the counterpart.
        /// </summary>
        public void StopAllBehaviourTrees()
        {
            foreach (var agent in m_defenseAgents)
            {
                agent.BehaviorTree.DisableBehavior();
            }

            foreach (var agent in m_attackAgents)
            {
                agent.BehaviorTree.DisableBehavior();
            }
        }

        /// <summary>
        /// Turns off the Agent component on every agent of both teams.
        /// </summary>
        public void DisableAllAgents()
        {
            foreach (var agent in m_defenseAgents)
            {
                agent.enabled = false;
            }

            foreach (var agent in m_attackAgents)
            {
                agent.enabled = false;
            }
        }

        public void EnableAllBehaviourTrees()
        {
            foreach (var agent in m_defenseAgents)
            {
                agent.BehaviorTree.EnableBehavior();
            }

            foreach (var agent in m_attackAgents)
            {
                agent.BehaviorTree.EnableBehavior();
            }
        }

        /// <summary>
        /// Goes through the TheChosenOne setter, so the camera is notified of the null.
        /// </summary>
        public void ClearChosenOne()
        {
            TheChosenOne = null;
        }

        /// <summary>
        /// Bounds are inclusive: a point lying exactly on a limit counts as inside.
        /// </summary>
        public bool IsPointInsideField(Vector3 position)
        {
            if ((position.x > FieldBoundsMaxX || position.x < FieldBoundsMinX) || (position.z < FieldBoundsMinZ) || (position.z > FieldBoundsMaxZ))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Never during autoplay; always for the player's agent. Any other agent qualifies only
        /// while the counter is under the Android cap and its z is greater than the ball's z minus
        /// the margin; with the ball at z 20 and margin 5, only agents above z 15 qualify.
        /// </summary>
        bool ShouldEnableOffCameraAnimation(Agent a)
        {
            if (SequenceMNG.Instance.Autoplay)
            {
                return false;
            }

            if (SequenceMNG.Instance.PlayerAgent == a.gameObject)
            {
                return true;
            }

            if (m_AgentsOffCameraAnimation < SCPublicParams.Instance.MAX_AGENTS_CAMERA_OFF_ANIMATION_ANDROID)
            {
                if (a.transform.position.z > BallController.Instance.transform.position.z - SCPublicParams.Instance.CAMERA_OFF_ANIMATION_ZMARGIN)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Defenders are evaluated before attackers, so when the cap applies the defenders are
        /// considered first.
        /// </summary>
        public void EnableOffCameraAnimation()
        {
            foreach (var a in m_defenseAgents)
            {
                if (ShouldEnableOffCameraAnimation(a))
                {
                    a.EnableOffCameraAnimation();
                }
            }

            foreach (var a in m_attackAgents)
            {
                if (ShouldEnableOffCameraAnimation(a))
                {
                    a.EnableOffCameraAnimation();
                }
            }
        }

        /// <summary>
        /// Resets the counter before turning the animation off for every agent, so the next enable
        /// pass starts from zero.
        /// </summary>
        public void DisableOffCameraAnimation()
        {
            m_AgentsOffCameraAnimation = 0;
            foreach (var a in m_defenseAgents)
            {
                a.DisableOffCameraAnimation();
            }

            foreach (var a in m_attackAgents)
            {
                a.DisableOffCameraAnimation();
            }
        }

        /// <summary>
        /// Requires AgentWithBall to be set; there is no null check here.
        /// </summary>
        public bool IsControllingAgentAttacker()
        {
            return AgentWithBall.AgentType == SCTypes.AgentType.Atacante;
        }

        /// <summary>
        /// Requires AgentWithBall to be set, like IsControllingAgentAttacker.
        /// </summary>
        public Vector3 ControllingAgentPosition()
        {
            return AgentWithBall.transform.position;
        }

        /// <summary>
        /// Passing null ends the tackling state seen by IsSomeoneTackling.
        /// </summary>
        public void SetAgentTackling(Agent agent)
        {
            this.m_tacklingAgent = agent;
        }

        /// <summary>
        /// Stores the defender's processed points; the attacker's stored array is the one scanned
        /// during post-processing.
        /// </summary>
        public void SetDefenderInterceptionCandidates(BallPoint[] points)
        {
            Debugger.Log("AI_MANAGER", "[SetDefenderInterceptionCandidates] Puntos procesados del defensor seteados.");
            m_defenderProcessedPoints = points;
        }

        /// <summary>
        /// Stores the array that PostProcessCandidatePoints scans for an earlier attacker point.
        /// </summary>
        public void SetAttackerInterceptionCandidates(BallPoint[] points)
        {
            Debugger.Log("AI_MANAGER", "[SetAttackerInterceptionCandidates] Puntos procesados del atacante seteados.");
            m_attackerProcessedPoints = points;
        }

        /// <summary>
        /// Each selected point reruns post-processing; nothing is compared until the defender's
        /// point is also present.
        /// </summary>
        public void SetAttackerSelectedPoint(BallPoint candidate)
        {
            Debugger.Log("AI_MANAGER", "[SetAttackerSelectedPoint] Punto candidato inicial del atacante seteado.");
            m_attackerCandidatePoint = candidate;
            PostProcessCandidatePoints();
        }

        /// <summary>
        /// Like SetAttackerSelectedPoint; whichever side arrives second triggers the actual
        /// comparison.
        /// </summary>
        public void SetDefenderSelectedPoint(BallPoint candidate)
        {
            Debugger.Log("AI_MANAGER", "[SetAttackerSelectedPoint] Punto candidato inicial del defensor seteado.");

            m_defenderCandidatePoint = candidate;
            PostProcessCandidatePoints();
        }

        /// <summary>
        /// Reading Value on an empty Nullable throws InvalidOperationException, so this requires an
        /// attacker candidate to be set.
        /// </summary>
        public BallPoint GetNewAttackerCandidatePoint()
        {
            return m_attackerCandidatePoint.Value;
        }

        /// <summary>
        /// Example: final ball z 30 and chasing attacker at z 20 gives a gap of 10 &gt; 8, so this
        /// returns true when the defender has no candidate or its candidate is POST_PATH_END or
        /// FINAL_BALL_POS. Without a chasing attacker it returns false.
        /// </summary>
        public bool ShouldUseLongPass()
        {

            if (ChasingAttacker)
            {
                if (BallController.Instance.FinalBallPosition.z - ChasingAttacker.transform.position.z > 8)
                {
                    if (!m_defenderCandidatePoint.HasValue ||
                        m_defenderCandidatePoint.Value.Type == BallPoint.PointType.POST_PATH_END ||
                        m_defenderCandidatePoint.Value.Type == BallPoint.PointType.FINAL_BALL_POS)
                    {
                        return true;
                    }
                }
            }


            return false;
        }



        /// <summary>
        /// Adjusts the attacker's candidate point against the defender's once both exist; lower
        /// point indices are treated as better, as in SetChosenOne. With the skip flag set, the
        /// first call marks the work done and clears the flag, even if only one point is present.
        /// </summary>
        private void PostProcessCandidatePoints()
        {
            if (m_skipPostProcessing)
            {
                InterceptPostProcessed = true;
                AttackerNeedChanges = false;
                m_skipPostProcessing = false;
                return;
            }

            if (m_attackerCandidatePoint != null)
            {
                if (m_defenderCandidatePoint != null)
                {
                    Debugger.Log("AI", "[PostProcessCandidatePoints] Post-procesamos los puntos de atacante en base al del defensor");

                    // Anticipation plus speed acts as a time bonus, subtracted from each side's
                    // travel time further down.
                    float attAnticipationSpeed = ChasingAttacker.Stats.Anticipation + ChasingAttacker.Stats.Speed;
                    float defAnticipationSpeed = ChasingDefender.Stats.Anticipation + ChasingDefender.Stats.Speed;

                    AttackerNeedChanges = false;

                    // Case one: the defender's point index is at or before the attacker's and
                    // neither is chasing the ball directly.
                    if (m_defenderCandidatePoint.Value.Index <= m_attackerCandidatePoint.Value.Index && 
                       ChasingAttacker.CurrentInterceptionMode != Agent.InterceptionMode.CHASING_BALL &&
                       ChasingDefender.CurrentInterceptionMode != Agent.InterceptionMode.CHASING_BALL)
                    {
                        //Recorrer todos los index de los puntos del agente atacante (menores al defensor) hasta encontrar uno valido
                        //y ponerlo como candidato

                        foreach (var point in m_attackerProcessedPoints)
                        {
                            //Se comprueba que el agente atacante puede interceptar el punto
                           if (ChasingAttacker.IsValidSpeed(point.SpeedToReach) &&
                               ChasingAttacker.IsValidHeight(point.Point.y))
                            {
                                // The processed points are scanned in array order; the first point
                                // the attacker can reach, by speed and height, with an index below
                                // the defender's becomes the new candidate.
                                if (point.Index < m_defenderCandidatePoint.Value.Index)
                                {
                                    Debugger.Log("AI","[PostProcessCandidatePoints] Seleccionamos nuevo punto para el atacante -> [" + point.Point + "] " + point.Type + " speed:" + point.SpeedToReach);

                                    AttackerNeedChanges = true;
                                    m_attackerCandidatePoint = point;
                                    break;
                                }
                            }
                        }

                        // Fallback when no earlier reachable point exists: compare distances to
                        // targets and bonus-adjusted times to the current ball position.
                        if (!AttackerNeedChanges)
                        {
                            //Se trata de buscar un punto que el esgente más lejano pueda interceptar a la vez
                            // que hace el más cercano

                            float attackerDist = Vector3.Distance(ChasingAttacker.transform.position, ChasingAttacker.TargetPosition);
                            float defenderDist = Vector3.Distance(ChasingDefender.transform.position, ChasingDefender.TargetPosition);

                            float attackerTime = Vector3.Distance(ChasingAttacker.transform.position, BallController.Instance.CurrentBallPosition()) / ChasingAttacker.MaxSpeed;
                            float defenderTime = Vector3.Distance(ChasingDefender.transform.position, BallController.Instance.CurrentBallPosition()) / ChasingDefender.MaxSpeed;

                            attackerTime -= attAnticipationSpeed;
                            defenderTime -= defAnticipationSpeed;


                            // Example: attacker 10 units from the ball at max speed 5 gives 2 −
                            // 1.5 = 0.5; defender 6 units at speed 4 gives 1.5 − 1.5 = 0. Since
                            // 0.5 is not below 0, nothing changes. A match makes InterceptUtils
                            // pick the first accessible point, then the lowest velocity.
                            if (attackerDist > defenderDist && attackerTime < defenderTime)
                            {
                                m_attackerCandidatePoint = InterceptUtils.GetSelectedPoint(ChasingAttacker, m_attackerProcessedPoints, InterceptUtils.SelectedPointStrategy.FIRST_ACCESSIBLE_POINT, InterceptUtils.SelectedPointStrategy.LOWEST_VELOCITY);
                                Debugger.Log("AI", "[PostProcessCandidatePoints] [Indices iguales] Seleccionamos nuevo punto para el atacante -> [" + m_attackerCandidatePoint.Value.Point + "] " + m_attackerCandidatePoint.Value.Type + " speed:" + m_attackerCandidatePoint.Value.SpeedToReach);
                                AttackerNeedChanges = true;
                            }
                        }
                    }
                    else if (m_defenderCandidatePoint.Value.Index > m_attackerCandidatePoint.Value.Index && 
                            ChasingDefender.CurrentInterceptionMode != Agent.InterceptionMode.CHASING_BALL &&
                            ChasingAttacker.CurrentInterceptionMode == Agent.InterceptionMode.CHASING_BALL)
                    {
                        //Si el agente atacante está persiguiendo el balón de forma directa.
                        //Se comprueba que el agente atacante pueda interceptarlo con alguna supervelocidad

                        if (ChasingAttacker.IsValidHeight(m_attackerCandidatePoint.Value.Point.y) && (m_attackerCandidatePoint.Value.SpeedToReach > ChasingAttacker.MaxSpeed) && m_attackerCandidatePoint.Value.SpeedToReach <= (ChasingAttacker.MaxSpeed * SCPublicParams.Instance.AGENT_OVER_MAX_SPEED_MULTIPLIER) && (ChasingAttacker.MaxSpeed * SCPublicParams.Instance.AGENT_OVER_MAX_SPEED_MULTIPLIER <= SCPublicParams.Instance.AGENT_MAX_SPEED)) 
                        {
                            // A copy is flagged, so the point inside the processed array stays
                            // unchanged, and the attacker's ImpossibleControl is cleared.
                            BallPoint bpoint = m_attackerCandidatePoint.Value.GetCopy();
                            bpoint.HyperSpeed = true;
                            ChasingAttacker.ImpossibleControl = false;
                            AttackerNeedChanges = true;
                            Debug.LogError("Seleccionamos punto con supervelocidad -> " + bpoint.SpeedToReach);
                            m_attackerCandidatePoint = bpoint;
                        }
                    }
                    else
                    {
                        Debugger.Log("AI", "[PostProcessCandidatePoints] No es necesario ningún cambio.");
                    }

                    // Marked done only when both candidates existed; with one missing the flag
                    // stays false.
                    InterceptPostProcessed = true;
                }
            }
        }

        public void SetSkipInterceptPostProcessing()
        {
            m_skipPostProcessing = true;
        }

        /// <summary>
        /// Clears AttackerNeedChanges and both candidates only when at least one candidate exists;
        /// InterceptPostProcessed is left as it is.
        /// </summary>
        public void ResetInterceptPostProcess()
        {
            if (m_attackerCandidatePoint != null || m_defenderCandidatePoint != null)
            {
                Debugger.Log("AI", "[ResetInterceptPostProcess] Variables relacionadas con el postproceso de puntos de intercepción reseteadas.");
                AttackerNeedChanges = false;
                m_attackerCandidatePoint = null;
                m_defenderCandidatePoint = null;
            }
        }

        /// <summary>
        /// Called at the start of each CheckChasingAgents so that new candidate points get
        /// processed.
        /// </summary>
        public void ResetPostProcessing()
        {
            InterceptPostProcessed = false;
        }

        /// <summary>
        /// Decides which chaser may intercept, in order. Autoplay with goal cinematic, or no
        /// defender, picks the attacker; otherwise ImpossibleControl decides if it differs between
        /// them, both impossible gives null, and the rest depends on which chasers are chasing the
        /// ball directly.
        /// </summary>
        private void SetChosenOne()
        {
            if ((SequenceMNG.Instance.Autoplay && SequenceMNG.Instance.GoalCinematic) || (ChasingDefender == null))
            {
                TheChosenOne = ChasingAttacker;
            } else if (!ChasingAttacker.ImpossibleControl && (ChasingDefender.ImpossibleControl))
            {
                TheChosenOne = ChasingAttacker;
            }
            else if (ChasingAttacker.ImpossibleControl && !ChasingDefender.ImpossibleControl)
            {
                TheChosenOne = ChasingDefender;
            } else if (ChasingAttacker.ImpossibleControl && ChasingDefender.ImpossibleControl)
            {
                TheChosenOne = null;
            } else if (!ChasingAttacker.ChasingBall && !ChasingDefender.ChasingBall)
            {
                Debugger.Log("AI_MANAGER", "- NONE CHASING BALL - ");
                Debugger.Log("AI_MANAGER", "Atq point=" + ChasingAttacker.StoredInterceptPoint.Value.Index + " , Def point=" + ChasingDefender.StoredInterceptPoint.Value.Index);
                /*
                NEW LOGIC 
                It's the closer to the "point" who wins, but if they have similar distance, non-perpendicular to the ball's
                    trajectory takes advantage
                */
                if (ChasingAttacker.StoredInterceptPoint.Value.Index < ChasingDefender.StoredInterceptPoint.Value.Index)
                {
                    Debugger.Log("AI_MANAGER", "Attack Win, better point");

                    TheChosenOne = ChasingAttacker;
                }
                else if (ChasingDefender.StoredInterceptPoint.Value.Index < ChasingAttacker.StoredInterceptPoint.Value.Index)
                {

                    TheChosenOne = ChasingDefender;
                    Debugger.Log("AI_MANAGER", "Defense Win, better point");

                }
                else
                {
                    // Equal indices: compare times to target as distance divided by MaxSpeed.
                    // Example: 8 units at speed 4 is 2 s and 9 units at speed 5 is 1.8 s; their
                    // 0.2 s gap counts as a tie if the threshold is larger.
                    float attackerDist = Vector3.Distance(ChasingAttacker.transform.position, ChasingAttacker.TargetPosition);
                    float defenderDist = Vector3.Distance(ChasingDefender.transform.position, ChasingDefender.TargetPosition);

                    attackerDist = attackerDist / ChasingAttacker.MaxSpeed;
                    defenderDist = defenderDist / ChasingDefender.MaxSpeed;

                    Debugger.Log("AI_MANAGER", "attackerTime: " + attackerDist + " - defenderTime:" + defenderDist);

                    if (Mathf.Abs(attackerDist - defenderDist) < SCPublicParams.Instance.AGENT_CHOSEN_ONE_DISTANCE_THRESHOLD)
                    {
                        // On a tie, each agent's run direction is compared with the direction from
                        // its target back to the ball path's start point.
                        Vector3 attackerDir = (ChasingAttacker.TargetPosition - ChasingAttacker.transform.position).normalized;
                        Vector3 defenderDir = (ChasingDefender.TargetPosition - ChasingDefender.transform.position).normalized;
                        Vector3 attackerPointDir = (BallController.Instance.PathStartPoint - ChasingAttacker.TargetPosition).normalized;
                        Vector3 defenderPointDir = (BallController.Instance.PathStartPoint - ChasingDefender.TargetPosition).normalized;

                        float attackerPointDotProduct = Vector3.Dot(attackerDir, attackerPointDir);
                        float defenderPointDotProduct = Vector3.Dot(defenderDir, defenderPointDir);

                        // The agent whose dot product is zero or negative wins when the other's is
                        // positive; if both are on the same side, anticipation decides.
                        if (attackerPointDotProduct <= 0 && defenderPointDotProduct > 0)
                        {
                            Debugger.Log("AI_MANAGER", "Atacante designado como elegido al estar más perpendicular a la trayectoria de la pelota.");
                            TheChosenOne = ChasingAttacker;
                        }
                        else if (defenderPointDotProduct <= 0 && attackerPointDotProduct > 0)
                        {
                            Debugger.Log("AI_MANAGER", "Defensor designado como elegido al estar más perpendicular a la trayectoria de la pelota.");
                            TheChosenOne = ChasingDefender;
                        }
                        else
                        {
                            Debugger.Log("AI_MANAGER", "Misma perpendicularidad, aplicamos anticipación.");

                            // Anticipation is subtracted from the time; the lower result wins and
                            // the attacker wins an exact tie.
                            float attackerAntDist = attackerDist - ChasingAttacker.Stats.Anticipation;
                            float defenderAntDist = defenderDist - ChasingDefender.Stats.Anticipation;

                            if (attackerAntDist <= defenderAntDist)
                            {
                                TheChosenOne = ChasingAttacker;
                                Debugger.Log("AI_MANAGER", "Attack Win, anticipation");
                            }
                            else
                            {
                                TheChosenOne = ChasingDefender;
                                Debugger.Log("AI_MANAGER", "Defense Win, anticipation");
                            }
                        }
                    }
                    else if (attackerDist > defenderDist)
                    {
                        TheChosenOne = ChasingDefender;
                        Debugger.Log("AI_MANAGER", "Defense Win, time to point");
                    }
                    else
                    {
                        Debugger.Log("AI_MANAGER", "Attack Win, time to point");
                        TheChosenOne = ChasingAttacker;
                    }
                }
            }
            else if (!ChasingAttacker.ChasingBall && ChasingDefender.ChasingBall)
            {
                Debugger.Log("AI_MANAGER", "- ATACK WINS!, def ChasingBall -");
                TheChosenOne = ChasingAttacker;
            }
            else if (ChasingAttacker.ChasingBall && !ChasingDefender.ChasingBall)
            {
                TheChosenOne = ChasingDefender;
                Debugger.Log("AI_MANAGER", "- DEFENSE WINS!, atq ChasingBall -");
            }
            else
            {
                // Both chase the ball directly: times to target are compared the same way, with an
                // angle test as the tie-break.
                Vector3 ballPosition = BallController.Instance.CurrentBallPositionXZ();

                float attackerDist = Vector3.Distance(ChasingAttacker.transform.position, ChasingAttacker.TargetPosition);
                float defenderDist = Vector3.Distance(ChasingDefender.transform.position, ChasingDefender.TargetPosition);

                attackerDist = attackerDist / ChasingAttacker.MaxSpeed;
                defenderDist = defenderDist / ChasingDefender.MaxSpeed;

                Debugger.Log("AI_MANAGER", "- BOTH CHASING BALL -");
                Debugger.Log("AI", "attackerDist:  - defenderDist: " + defenderDist + " ---> diff: " + (defenderDist - attackerDist));

                if (Mathf.Abs(attackerDist - defenderDist) < SCPublicParams.Instance.AGENT_CHOSEN_ONE_DISTANCE_THRESHOLD)
                {
                    // At each agent, the angle between the direction to the ball (XZ) and the
                    // direction to the other chaser; the larger angle wins if the angles differ by
                    // more than the threshold.
                    float attackerDot = Vector3.Angle(ballPosition - ChasingAttacker.transform.position, ChasingDefender.transform.position - ChasingAttacker.transform.position);
                    float defenderDot = Vector3.Angle(ballPosition - ChasingDefender.transform.position, ChasingAttacker.transform.position - ChasingDefender.transform.position);

                    Debugger.Log("AI", "attackerAngle: " + attackerDot + " - defenderAngle: " + defenderDot + " ---> diff: " + (defenderDot - attackerDot));

                    if (Mathf.Abs(attackerDot - defenderDot) > SCPublicParams.Instance.AGENT_CHOSEN_ONE_ANGLE_THRESHOLD)
                    {
                        if (attackerDot > defenderDot)
                        {
                            TheChosenOne = ChasingAttacker;
                            Debugger.Log("AI_MANAGER", "Attack Win,  SCPublicParams.Instance.AGENT_CHOSEN_ONE_ANGLE_THRESHOLD");
                        }
                        else
                        {
                            TheChosenOne = ChasingDefender;
                            Debugger.Log("AI_MANAGER", "Defense Win,  SCPublicParams.Instance.AGENT_CHOSEN_ONE_ANGLE_THRESHOLD");
                        }
                    }
                    else
                    {
                        // Angles too close: the lower anticipation-adjusted time wins, and the
                        // attacker wins an exact tie.
                        float attackerAntDist = attackerDist - ChasingAttacker.Stats.Anticipation;
                        float defenderAntDist = defenderDist - ChasingDefender.Stats.Anticipation;

                        if (attackerAntDist > defenderAntDist)
                        {
                            TheChosenOne = ChasingDefender;
                            Debugger.Log("AI_MANAGER", "Defense Win,  Anticipation <");
                        }
                        else
                        {
                            TheChosenOne = ChasingAttacker;
                            Debugger.Log("AI_MANAGER", "Attack Win,  Anticipation >=");
                        }
                    }
                }
                else 
                    if (attackerDist > defenderDist)
                {
                    TheChosenOne = ChasingDefender;
                    Debugger.Log("AI_MANAGER", "Defense Win, time to point");
                }
                else
                {
                    Debugger.Log("AI_MANAGER", "Attack Win, time to point");
                    TheChosenOne = ChasingAttacker;
                }
            }

            // A chosen attacker that is chasing an interception kick gets the kick configuration
            // applied.
            if(TheChosenOne == ChasingAttacker && ChasingAttacker.ChasingInterceptionKick)
            {
                ChasingAttacker.InterceptionKickChosenAttackerConfig();
            }

            if (ChasingDefender != null && ChasingAttacker != null)
            {
                Debugger.Log("AI", "ChasingAttacker: " + ChasingAttacker.name + " ChasingDefender:" + ChasingDefender.name);
            }
            Debugger.Log("AI", "The chosen one: " + ((TheChosenOne == null) ? "null" : TheChosenOne.name) + " " + ((TheChosenOne == null) ? "null" : TheChosenOne.AgentType.ToString()));
        }

        /// <summary>
        /// Stops the chasing check and forces the attacker as chosen without notifying the camera;
        /// this needs a running check handle.
        /// </summary>
        public void DEBUGForceChosenOneAttacker()
        {
            StopCoroutine(m_chasingAgentsCheck);
            m_chosenOne = ChasingAttacker;
        }
        /// <summary>
        /// Same as the attacker variant, but forces the defending chaser.
        /// </summary>
        public void DEBUGForceChosenOneDefender()
        {
            StopCoroutine(m_chasingAgentsCheck);
            m_chosenOne = ChasingDefender;
        }

        /// <summary>
        /// Runs on BallGoal unless autoplay was skipped. It restores time at once, picks a random
        /// celebration point on the scorer's side and sends up to the four attackers nearest the
        /// scorer there.
        /// </summary>
        private void Celebration()
        {
            if (m_autoplaySkip)
            {
                return;
            }

            TimeScaleHelper.Instance.EnableTimeInstantly();
            // The scorer is taken to be the last agent that held the ball.
            GameObject scoringAgent = LastAgentWithBall.gameObject;
            Transform celebrations = GameObject.Find("CelebrationReferences").transform;

            List<GameObject> possibleCelebrationPoints = new List<GameObject>();

            // Scorers with x above 0 use children of CelebrationReferences whose names contain
            // "Der"; the others use names containing "Izq".
            if (scoringAgent.transform.position.x > 0)
            {
                foreach (Transform child in celebrations)
                {
                    if (child.name.Contains("Der"))
                    {
                        possibleCelebrationPoints.Add(child.gameObject);
                    }
                }
            }
            else 
            {
                foreach (Transform child in celebrations)
                {
                    if (child.name.Contains("Izq"))
                    {
                        possibleCelebrationPoints.Add(child.gameObject);
                    }
                }
            }

            //sort agents
            List<Agent> sortedList = new List<Agent>(m_attackAgents);
            // Sorting by distance to the scorer puts the scorer first, at distance 0, when it is
            // an attacker.
            sortedList.Sort(delegate (Agent x, Agent y)
            {
                return Vector3.Distance(x.transform.position, scoringAgent.transform.position).CompareTo(Vector3.Distance(y.transform.position, scoringAgent.transform.position));
            });

            Vector3 celebrationPoint = possibleCelebrationPoints[UnityEngine.Random.Range(0, possibleCelebrationPoints.Count)].transform.position;
            // With six attackers only the nearest four celebrate; with three, all three do.
            int max = sortedList.Count >= 4 ? 4 : sortedList.Count;

            for (int i =  0; i < max; i++)
            {
                sortedList[i].Celebrate(celebrationPoint);
            }
        }

        /// <summary>
        /// Handler for SequenceEnd; it only clears IsReady and leaves agents and coroutines
        /// running.
        /// </summary>
        private void StopAI()
        {
            Debugger.Log("AI_MANAGER", "StopAI()");

            IsReady = false;
        }

        /// <summary>
        /// Returns a chaser to normal play: IK off, intercept flags cleared, mode NONE, desmarking
        /// stopped and the behaviour tree restarted. A null chaser is ignored.
        /// </summary>
        private void ResetChaser(Agent chaser)
        {
            if (chaser != null)
            {
                chaser.EnableIK(false);
                chaser.IsIntercepting = false;
                chaser.ImpossibleControl = false;
                chaser.CurrentInterceptionMode = Agent.InterceptionMode.NONE;

                // Whether the agent was desmarking is stored before StopDesmarking clears it.
                chaser.WasDesmarkingBeforeIntercept = chaser.IsDesmarking;

                chaser.StopDesmarking();
                chaser.InterceptionProcessed = false;
                // Disabling then enabling restarts the behaviour tree so it re-evaluates without
                // the interception state.
                chaser.BehaviorTree.DisableBehavior();
                chaser.BehaviorTree.EnableBehavior();

            }
        }

        /// <summary>
        /// Removes every replay and event handler that Init adds; ReplayMNG.Instance must still
        /// exist at this point.
        /// </summary>
        private void OnDestroy()
        {
            ReplayMNG.Instance.OnSaveStateAllCallback -= OnSaveAIManagerState;
            ReplayMNG.Instance.OnRestoreStateAllCallback -= OnRestoreAIManagerState;
            ReplayMNG.Instance.OnSaveStateAllCallback -= CheckOffside;
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallGoal, Celebration);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceEnd, StopAI);

            //Unsubscribe Stop Chasing Agents
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallGoal, StopInterceptionCheck);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallOut, StopInterceptionCheck);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.GoalkeeperCatch, StopInterceptionCheck);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.AutoplaySkip, OnAutoplaySkip);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallLaunched, StopWall);
        }

        /// <summary>
        /// Handler for AutoplaySkip; the flag stays set until the next Init.
        /// </summary>
        private void OnAutoplaySkip()
        {
            m_autoplaySkip = true;
        }


        /// <summary>
        /// Significa que el jugador se sale un free, que hay que parar el muro y que cualquiera (el q mas cerca este) puede interceptar el balón.
        /// </summary>
        private void StopWall()
        {
            foreach (var defenseAgent in m_defenseAgents)
            {
                if (defenseAgent.Wall)
                {
                    defenseAgent.WallShooting = true;
                }
            }
        }

        #region AUXMETHODS

        /// <summary>
        /// Returns attackers ordered by squared distance to point, which gives the same order as
        /// plain distance. Only with more than one attacker are the last holder and
        /// already-processed attackers removed, so a lone attacker is always returned; the list can
        /// end up empty otherwise.
        /// </summary>
        private List<Agent> GetAttackAgentsSortedByDistance(Vector3 point)
        {
            List<Agent> attackers = new List<Agent>(m_attackAgents);

            if (m_attackAgents.Length > 1)
            {
                
                // Remove affects only the first match and does nothing when LastAgentWithBall is
                // null or a defender.
                attackers.Remove(LastAgentWithBall);
                attackers.RemoveAll(a => a.InterceptionProcessed);

                attackers.Sort(delegate (Agent a, Agent b)
                {
                    Vector3 aDir = point - a.transform.position;
                    Vector3 bDir = point - b.transform.position;

                    return aDir.sqrMagnitude.CompareTo(bDir.sqrMagnitude);
                });
            }

            return attackers;

        }

        /// <summary>
        /// Excludes the last holder and any defender that is tackling, building a wall or already
        /// processed, then sorts the rest nearest-first; the result may be empty.
        /// </summary>
        private List<Agent> GetCandidateDefenseAgents(Vector3 point)
        {
            List<Agent> defenders = new List<Agent>(m_defenseAgents);
            defenders.Remove(LastAgentWithBall);
            defenders.RemoveAll(a => a.IsTackling);
            defenders.RemoveAll(a => a.WallInProgress);
            defenders.RemoveAll(a => a.InterceptionProcessed);
            defenders.Sort(delegate (Agent a, Agent b)
            {
                Vector3 aDir = point - a.transform.position;
                Vector3 bDir = point - b.transform.position;

                return aDir.sqrMagnitude.CompareTo(bDir.sqrMagnitude);
            });

            return defenders;

        }

        /// <summary>
        /// Uses the same exclusions as GetCandidateDefenseAgents, then returns the first eligible
        /// defender in array order, not the nearest, whose squared distance to the closest point
        /// given for the ball's line is under 2.
        /// </summary>
        private Agent GetCandidateFirstDefenseAgents()
        {

            List<Agent> defenders = new List<Agent>(m_defenseAgents);
            defenders.Remove(LastAgentWithBall);
            defenders.RemoveAll(a => a.IsTackling);
            defenders.RemoveAll(a => a.WallInProgress);
            defenders.RemoveAll(a => a.InterceptionProcessed);
            
            Vector3 point = BallController.Instance.GetRelevantBallPosition();
            // The line runs from 25% of the way between the current ball position and the relevant
            // position, up to the relevant position itself.
            Vector3 point2 = Vector3.Lerp(BallController.Instance.CurrentBallPosition(), point, OFFSIDE_DISTANCE);

            for (int i = 0; i < defenders.Count; i++)
            {
                Vector3 pp = RMath.GetClosestPointFromLine(point2, point, defenders[i].transform.position);

                // Example: ball at (0,0,0) and relevant point at (0,0,20) give a line from
                // (0,0,5); a defender at (1,0,10) is at squared distance 1, so it is picked.
                if (Vector3.SqrMagnitude(pp - defenders[i].transform.position) < 2f)
                {
                    
                    return defenders[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns every defender except centerAgent within radius of it; one at exactly radius is
        /// kept because only distances above radius are removed.
        /// </summary>
        public List<Agent> GetDefendersInRadius(Agent centerAgent, float radius)
        {
            List<Agent> defenders = new List<Agent>(m_defenseAgents);

            defenders.Remove(centerAgent);
            defenders.RemoveAll(a => Vector3.Distance(centerAgent.transform.position, a.transform.position) > radius);

            return defenders;
        }
        #endregion
    }
}
