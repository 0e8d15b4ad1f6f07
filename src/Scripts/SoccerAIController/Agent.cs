using BehaviorDesigner.Runtime;
using Firebase.Crashlytics;
using Telvano.SoccerCORE;
using Telvano.SS.Ball;
using Telvano.SS.CameraSystem;
using Telvano.TimeManagement;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using Random = UnityEngine.Random;


namespace Telvano.SS.AI
{
    /// <summary>
    /// Class that represents an agent.
    /// </summary>
    [RequireComponent(typeof(MovementZone))]
    public class Agent : MonoBehaviour
    {
        #region ENUMS

        /// <summary>
        /// All posible states for an agent.
        /// </summary>
        public enum AgentStatus
        {
            /// <summary>
            /// Only in this status does Update rotate the agent, drive its velocity, pin its
            /// height, clamp it to the field and feed the animator; in every other status Update
            /// only recalculates mass.
            /// </summary>
            CAN_MOVE,
            /// <summary>
            /// Set by BallControl while the control animation plays; AgentAnimOnBallControlFinished
            /// puts the agent back in CAN_MOVE.
            /// </summary>
            CONTROLLING,
            CHANGING_DIRECTION,
            /// <summary>
            /// Entering this status through SetAgentState also sets Shooting and zeroes direction,
            /// speed and velocity through StopAgent.
            /// </summary>
            SHOOTING,
            /// <summary>
            /// Set by SetUpSpecialShoot together with LockRotation, after the agent has been placed
            /// at the set-piece offset.
            /// </summary>
            SPECIAL_SHOOT,
            REWINDING,
            /// <summary>
            /// Offside uses this status so that Update stops moving the agent while the rage
            /// animation plays.
            /// </summary>
            CELEBRATING,
            /// <summary>
            /// Start sets this status for agents flagged Wall, which keeps them out of the CAN_MOVE
            /// movement path.
            /// </summary>
            WALL
        }

        /// <summary>
        /// Chooses which extra trigger BallControl fires before "BallControl": WAITING_BALL fires
        /// "WaitingBall", CHASING_BALL fires "ChasingBall", and DEFAULT fires neither.
        /// </summary>
        public enum BallControlMode
        {
            DEFAULT,
            CHASING_BALL,
            WAITING_BALL
        }

        /// <summary>
        /// Stored in CurrentInterceptionMode; the ChasingNormal, ChasingBall and
        /// ChasingInterceptionKick properties each test for one value.
        /// </summary>
        public enum InterceptionMode
        {
            NONE,
            CHASING_NORMAL,
            CHASING_BALL,
            CHASING_INTERCEPTION_KICK
        }

        /// <summary>
        /// ExecuteActionPoint resets this to DEFAULT, and InterceptionKickInitialConfig sets
        /// HEAD_SHOOT or CHILENA_SHOOT from the ball height.
        /// </summary>
        public enum AgentShootMode
        {
            DEFAULT,
            HEAD_SHOOT,
            CHILENA_SHOOT
        }

        /// <summary>
        /// Used by CheckIfPointIsInterceptable: LOW below VOLEY_MIN_HEIGHT, MEDIUM inside the
        /// volley band, HIGH_CHILENA or HIGH_HEAD from HEADSHOOT_MIN_HEIGHT upward, and NONE for
        /// heights between VOLEY_MAX_HEIGHT and HEADSHOOT_MIN_HEIGHT.
        /// </summary>
        public enum InterceptionKickType
        {
            NONE,
            LOW,
            MEDIUM,
            HIGH_HEAD,
            HIGH_CHILENA
        }


        #endregion

        #region CLASS_MEMBERS

        /// <summary>
        /// Must be assigned before Awake runs, because Awake hands it to the BehaviorTree component
        /// it creates.
        /// </summary>
        public ExternalBehaviorTree externalBehavior;

        /// <summary>
        /// Agent type.
        /// </summary>
        public SCTypes.AgentType AgentType;

        /// <summary>
        /// Agent role in the game, depend on the team.
        /// </summary>
        public SCTypes.AgentRol Rol;

        /// <summary>
        /// <para>Initial transform component.</para>
        /// <para>This transform couldn't be accesed via transform com,
        /// because sometimes the transform is sincronized with the mesh.</para>
        /// </summary>
        private Transform m_transform;

        /// <summary>
        /// Current agent status.
        /// </summary>
        [SerializeField]
        private AgentStatus m_currentAgentStatus;

        /// <summary>
        /// Target direction.
        /// </summary>
        [SerializeField]
        private Vector3
            m_direction;

        /// <summary>
        /// Default target speed.
        /// </summary>
        [SerializeField]
        private float
            m_targetSpeed;
            
        
        /// <summary>
        /// Max posible agent speed.
        /// </summary>
        [SerializeField]
        private float
            m_maxSpeed;

        /// <summary>
        /// Angle diference between agent orientation with target orientation.
        /// </summary>
        [SerializeField]
        private float
            m_angleDiff;

        private AgentShootMode m_currentAgentShootMode = AgentShootMode.DEFAULT;

        /// <summary>
        /// May be missing from the object; EnableInteractionPlane checks both the controller and
        /// its plane for null before toggling anything.
        /// </summary>
        private InteractionPlaneController m_planeController;

        /// <summary>
        /// Snapshot taken by OnSaveAgentState when the replay manager saves every agent, and
        /// reapplied by OnRestoreAgentState.
        /// </summary>
        private AgentStateHelper.AgentState m_savedAgentState;

        /// <summary>
        /// Filled once in Awake with every collider on this object and its children; the replay
        /// callbacks toggle only the trigger colliders in this list.
        /// </summary>
        private List<Collider> m_colliders;

        /// <summary>
        /// Set by each Move call; when true, the movement branch for an agent without the ball
        /// stops it if the one-frame forecast leaves its MovementZone.
        /// </summary>
        private bool m_restrictedByZone;

        /// <summary>
        /// Carries all agent movement. Awake turns gravity off and freezes X and Z rotation, so
        /// facing changes come from the transform and height is pinned by Update.
        /// </summary>
        private Rigidbody m_rigidbody;

        /// <summary>
        /// Flag which indicate if the agent has reached his max speed.
        /// </summary>
        private bool m_maxSpeedReached;

        /// <summary>
        /// Cleared when Jump starts the restore loop and set by ActiveCollider once no defender is
        /// within one unit, which ends that loop.
        /// </summary>
        private bool m_colliderRestoredAfterWall;

        public bool IsLongPass;

        /// <summary>
        /// Set when an attacker fails the fight minigame; while true ExecuteActionPoint does
        /// nothing, and OnRestoreAgentState clears it.
        /// </summary>
        private bool m_minigameFailed;

        private Agent m_whoPassedMe = null;
        public Agent WhoPassedMe { get { return m_whoPassedMe; } set { m_whoPassedMe = value; } }

        #endregion

        #region CLASS_PROPERTIES

        public Vector3 Direction
        {
            get { return m_direction; }
        }

        public float TargetSpeed
        {
            get { return m_targetSpeed; }
        }

        /// <summary>
        /// Length of the rigidbody velocity, so it also includes speed picked up from collisions or
        /// root motion and not only what m_targetSpeed asked for.
        /// </summary>
        public float CurrentSpeed
        {
            get { return m_rigidbody.velocity.magnitude; }
        }

        /// <summary>
        /// Zero when the agent is at rest, since normalizing a zero velocity gives a zero vector.
        /// </summary>
        public Vector3 CurrentSpeedDir
        {
            get { return m_rigidbody.velocity.normalized; }
        }

        public float MaxSpeed
        {
            get { return m_maxSpeed; }
        }

        /// <summary>
        /// While true, AgentAnimEventStopTime returns without acting. It is set for launches that
        /// must not freeze time, including autoplay and no-time-stop action points, and cleared
        /// when a shot finishes or a control starts.
        /// </summary>
        public bool IgnoreAnimStopTimeEvent { get; set; }

        public bool IsControlling
        {
            get { return CurrentAgentStatus == AgentStatus.CONTROLLING; }
        }

        public bool InterceptionProcessed { get; set; }

        public bool IsAttacker
        {
            get { return AgentType == SCTypes.AgentType.Atacante; }
        }

        public bool IsDefender
        {
            get { return AgentType == SCTypes.AgentType.Defensa; }
        }

        #endregion

        /// <summary>
        /// Movement zone in which the agent belongs and is allowed to move into.
        /// </summary>
        public MovementZone MovementZone { get; private set; }

        /// <summary>
        /// Animator
        /// </summary>
        public Animator Animator { get; private set; }

        /// <summary>
        /// Added at runtime in Awake rather than taken from the prefab, so its setup is in code.
        /// </summary>
        public BehaviorTree BehaviorTree { get; private set; }

        /// <summary>
        /// Rigidbody of a agent.
        /// </summary>
        public Rigidbody RigidBody { get { return m_rigidbody; } }

        /// <summary>
        /// Can be null; Init then uses AGENT_MAX_SPEED without a multiplier.
        /// </summary>
        public AgentStats Stats { get; private set; }

        /// <summary>
        /// Set by the BallGoal event handler right after the agent has been stopped.
        /// </summary>
        public bool GoalScored { get; private set; }

        public bool ChasingNormal { get { return CurrentInterceptionMode == InterceptionMode.CHASING_NORMAL; } }

        public bool ChasingBall { get { return CurrentInterceptionMode == InterceptionMode.CHASING_BALL; } }

        public bool ChasingInterceptionKick { get { return CurrentInterceptionMode == InterceptionMode.CHASING_INTERCEPTION_KICK; } }

        /// <summary>
        /// The setter writes the field directly and, unlike SetAgentState, skips the SHOOTING side
        /// effects.
        /// </summary>
        public AgentStatus CurrentAgentStatus
        {
            get { return m_currentAgentStatus; }
            set { m_currentAgentStatus = value; }
        }

        public AgentShootMode CurrentAgentShootMode
        {
            get { return m_currentAgentShootMode; }
            set { m_currentAgentShootMode = value; }
        }

        public bool WallShooting { get; set; }

        public bool WallInProgress { get; set; }

        public bool ImpossibleControl { get; set; }

        /// <summary>
        /// Stops Update from turning the agent toward its look target. Special shots, interception
        /// kicks and an animation event set it; finished shots and tackles clear it.
        /// </summary>
        public bool LockRotation { get; set; }

        /// <summary>
        /// Kept in step with DesmarkPoint by SetDesmarking and StopDesmarking; while true the agent
        /// also gets the maximum mass.
        /// </summary>
        public bool IsDesmarking { get; set; }

        public bool WasDesmarkingBeforeIntercept { get; set; }

        /// <summary>
        /// Actual action point where the agent is on.
        /// </summary>
        private ActionPoint m_currentActionPoint;

        /// <summary>
        /// The getter prefers ActionPointAtControlStart, so after BallControl records a point the
        /// agent keeps reporting it. Assigning a non-null point clears that stored point, but
        /// assigning null keeps it, so the getter can still return a value after being set to null.
        /// </summary>
        public ActionPoint CurrentActionPoint
        {
            get 
            {
                return ActionPointAtControlStart != null ? ActionPointAtControlStart : m_currentActionPoint; 
            }
            set 
            { 
                m_currentActionPoint = value;

                if (m_currentActionPoint != null)
                {
                    ActionPointAtControlStart = null;
                }
            }
        }

        /// <summary>
        /// Control point in which the agent applied a goalkeeper control.
        /// </summary>
        public ActionPoint ActionPointAtControlStart { get; set; }

        /// <summary>
        /// Last executed action point.
        /// </summary>
        public ActionPoint LastExecutedActionPoint { get; set; }

        /// <summary>
        /// Actual control point where the agent is on.
        /// </summary>
        public ControlPoint CurrentControlPoint { get; set; }

        /// <summary>
        /// Last executed control point.
        /// </summary>
        public ControlPoint LastExecutedControlPoint { get; set; }

        /// <summary>
        /// Target position for movement.
        /// </summary>
        public Vector3 TargetPosition;

        /// <summary>
        /// Position that the agent should look at when he doesn't have a lookAtTransform
        /// and he does't want to change his look direction 
        /// (without lookAtTransform the agent watches straight ahead).
        /// </summary>
        public Vector3 LookAtPosition;

        /// <summary>
        /// Position of the transform that the agent should look at.
        /// </summary>
        public Transform LookAtTransform;

        /// <summary>
        /// Agent IK
        /// </summary>
        private AgentIK m_agentIK;

        /// <summary>
        /// Null while the agent is not desmarking.
        /// </summary>
        public Vector3? DesmarkPoint = null;

        /// <summary>
        /// Next point to head for when there is no current action point. SetAsStartAgent fills it,
        /// and BallControl, AgentAnimOnBallControl, the autoplay shots and the fight minigame setup
        /// read its collider and closest bound without null checks.
        /// </summary>
        public NextPointData SavedNextPoint = null;

        /// <summary>
        /// Holds the point passed to StoreInterceptPoint until ClearInterceptPoint sets it back to
        /// null.
        /// </summary>
        public BallController.BallPoint? StoredInterceptPoint = null;

        /// <summary>
        /// Links attackers to the defenders that mark them in the JSON layout; SetupFromJson sets
        /// attackers to -1 when no id is stored.
        /// </summary>
        internal int Id = 0;
        public Agent AgentToMark = null;
        public Agent AgentToFight = null;
        /// <summary>
        /// Read by Start to switch to WALL status, shrink the capsule and change layer; WallJump
        /// clears it.
        /// </summary>
        public bool Wall = false;

        internal bool Celebrating = false;
        internal Vector3 CelebrationTarget;

        /// <summary>
        /// Index into the offset table of the chosen set-piece type, picked in SetUpSpecialShoot
        /// and sent as ShootVariation by SpecialShoot.
        /// </summary>
        private int m_specialShoot = 0;

        private ActionPoint.ShotType m_specialShootType;

        private bool m_specialShootMirror;

        /// <summary>
        /// Seconds SpecialShoot waits before triggering the kick: SPECIAL_SHOOT_WAITING_TIME by
        /// default, zero for free-kick passes and corners.
        /// </summary>
        private float m_specialShootDelay;

        /// <summary>
        /// Makes ExecuteControlPoint use MinigameSpeed instead of MaxSpeed; cleared when a tackle
        /// ends, when the lateral tackle hits, or by an autoplay shot.
        /// </summary>
        public bool IsInMinigameMode { get; set; }

        public bool MinigameMirrorMode { get; set; }

        /// <summary>
        /// CheckAndPreStartFightMinigame gives both fighters the lower of their two max speeds.
        /// </summary>
        public float MinigameSpeed { get; set; }

        public int SpecialShootValue { get { return m_specialShoot; } }

        public ActionPoint.ShotType SpecialShootType { get { return m_specialShootType; } }

        /// <summary>
        /// Changes how Update moves the agent: with the ball it runs along its own forward and the
        /// ball animator object is kept on it.
        /// </summary>
        public bool IHaveTheBall { get; set; }

        public bool Shooting { get; set; }

        public bool IsIntercepting { get; set; }

        /// <summary>
        /// Blocks ExecuteActionPoint, ExecuteControlPoint and CheckInterceptionKick, and makes
        /// AgentAnimOnBallControlFinished call Offside once a control ends.
        /// </summary>
        public bool IsInOffside { get; set; }

        public bool IsTackling { get; set; }

        public bool StopAfterTackling { get; set; }

        public bool LogEnabled;

        /// <summary>
        /// Type of the ball point last chosen by InterceptionKickInitialConfig; the path-end types
        /// make InterceptionKickChosenAttackerConfig skip the ball's next path-end setup.
        /// </summary>
        public BallController.BallPoint.PointType CurrentInterceptionKickPointType;

        /// <summary>
        /// Replaced on every successful InterceptionKickInitialConfig; the later interception-kick
        /// steps read it without null checks, so that call has to succeed first.
        /// </summary>
        public InterceptionKickData CurrentInterceptionKickData { get; private set; }

        public InterceptionMode CurrentInterceptionMode = InterceptionMode.NONE;

        /// <summary>
        /// When true, SetDebugPoint creates a marker object on first use and moves it to each
        /// chosen target point.
        /// </summary>
        public bool DebugTargetPoint;
        public GameObject DebugTargetPointGO;

        #region MONO_METHODS

        // Use this for initialization before Start methods in all gameobjects.
        void Awake()
        {
            m_transform = GetComponent<Transform>();

            // Get agent zone
            MovementZone = GetComponent<MovementZone>();

            // Get animator
            Animator = GetComponent<Animator>();

            // StartWhenEnabled is off, so the tree only starts when Update calls EnableBehavior
            // once AIManager is ready; RestartWhenComplete runs it again after each completion.
            BehaviorTree = gameObject.AddComponent<BehaviorTree>() as BehaviorTree;
            BehaviorTree.StartWhenEnabled = false;
            BehaviorTree.ExternalBehavior = externalBehavior as ExternalBehavior;
            BehaviorTree.RestartWhenComplete = true;

            m_planeController = GetComponent<InteractionPlaneController>();

            m_rigidbody = gameObject.GetComponent<Rigidbody>();

            Stats = GetComponent<AgentStats>();

            // With gravity off, X and Z rotation frozen and zero angular velocity allowed, physics
            // cannot tip or spin the agent; Update pins the height by hand.
            m_rigidbody.useGravity = false;
            m_rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            m_rigidbody.maxAngularVelocity = 0;

            // Goes through SetAgentState so the starting status is CAN_MOVE whatever value was
            // serialized.
            SetAgentState(AgentStatus.CAN_MOVE);

            m_colliders = new List<Collider>();

            // Collects colliders on child objects too, because OnReplay and OnReplayFinished
            // switch all trigger colliders of the body.
            foreach (Collider collider in GetComponentsInChildren<Collider>())
            {
                m_colliders.Add(collider);
            }

            m_agentIK = GetComponent<AgentIK>();
            // IK stays off until an interception kick turns it on through EnableIK.
            m_agentIK.enabled = false;
        }

        // Use for initialization all game object vars.
        void Start()
        {
            IsLongPass = false;

            // These hooks are removed in OnDestroy, so ReplayMNG.Instance has to exist both when
            // Start runs and when the agent is destroyed.
            ReplayMNG.Instance.OnSaveStateAllCallback += OnSaveAgentState;
            ReplayMNG.Instance.OnRestoreStateAllCallback += OnRestoreAgentState;
            ReplayMNG.Instance.OnPlayAllCallback += OnReplay;

            SCEvents.Subscribe(SCEvents.SCEventTypes.BallGoal, OnGoalScored);

            GoalScored = false;

            // EnableInteractionPlane shows the plane only for attackers, so defenders keep it
            // hidden here.
            EnableInteractionPlane(true);

            if (Wall)
            {
                SetAgentState(AgentStatus.WALL);

                // Reducir el collider del cuerpo.
                GetComponent<CapsuleCollider>().radius = 0.2f;

                // Outside autoplay a wall agent moves to the ball-interaction layer;
                // ActiveCollider later puts it back on the agent layer and restores the capsule
                // radius.
                if (!SequenceMNG.Instance.Autoplay)
                    gameObject.layer = LayerMask.NameToLayer(TAGS.LAYER_INTERACT_BALL);
            }

            // Chooses the animator update mode from the current frame rate; OnTimeOn runs the same
            // check again.
            SetUpdateMode();

            SCEvents.Subscribe(SCEvents.SCEventTypes.TimeOff, OnTimeOff);
            SCEvents.Subscribe(SCEvents.SCEventTypes.TimeOn, OnTimeOn);
        }

        private void OnTimeOn()
        {
            SetUpdateMode();
        }

        /// <summary>
        /// Example: at 60 frames per second unscaledDeltaTime is about 0.0167, so 1 / dt is about
        /// 60, above 31, and the animator steps with physics; at 25 frames per second it uses
        /// Normal. Unscaled time keeps a slowed time scale from changing the result.
        /// </summary>
        private void SetUpdateMode()
        {
            // 31 es el frame rate mínimo 
            if (1f / Time.unscaledDeltaTime > 31)
                Animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
            else
                Animator.updateMode = AnimatorUpdateMode.Normal;
        }

        /// <summary>
        /// While time is off the animator is taken off the physics step; OnTimeOn decides again
        /// from the frame rate.
        /// </summary>
        private void OnTimeOff()
        {
            Animator.updateMode = AnimatorUpdateMode.Normal;
        }

        // Use this for initialization after Start methods in all gameobjects.
        public void Init()
        {
            // Meant to run after every Start, and until then MaxSpeed holds the serialized value.
            // Max speed is AGENT_MAX_SPEED times the speed multiplier, for example 8 × 1.1 = 8.8;
            // without AgentStats the base value is used.
            Celebrating = false;
            if (Stats != null)
            {
                m_maxSpeed = SCPublicParams.Instance.AGENT_MAX_SPEED * Stats.Speed;
            }
            else
            {
                m_maxSpeed = SCPublicParams.Instance.AGENT_MAX_SPEED;
            }
        }

        /// <summary>
        /// Also removes StartLerpToFloor from the ball's launch callback, because
        /// InterceptionKickPostConfig may have added it and no launch may have followed.
        /// </summary>
        void OnDestroy()
        {
            ReplayMNG.Instance.OnSaveStateAllCallback -= OnSaveAgentState;
            ReplayMNG.Instance.OnRestoreStateAllCallback -= OnRestoreAgentState;
            ReplayMNG.Instance.OnPlayAllCallback -= OnReplay;

            Telvano.SS.Ball.BallController.Instance.OnBallLaunchedCallback -= StartLerpToFloor;

            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallGoal, OnGoalScored);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.TimeOff, OnTimeOff);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.TimeOn, OnTimeOn);

            StopAllCoroutines();
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Activa el agente a controlar la pelota al empezar la simulación
        /// </summary>
        public void SetAsStartAgent()
        {
            // giveBall becomes false only when the ball is away from its initial position and the
            // agent's action point is missing or not a special shoot.
            bool giveBall = true;

            // The ball goes into Init movement mode before ownership is decided.
            Telvano.SS.Ball.BallController.Instance.Ball.MovementMode = BallMovementMode.Init;

            // Buscamos el actionpoint en el que se encuentra
            CurrentActionPoint = AIManager.Instance.ActionManager.FindActionPointWhichContainsPoint(m_transform.position);

            if (!Telvano.SS.Ball.BallController.Instance.IsInInitPosition)
            {
                // Se le da la pelota si el action dice que si, y no esta en su posicion inicial. Si no allow shoot y no esta en su posicion inicial, no se le da.
                if (CurrentActionPoint != null && CurrentActionPoint.IsSpecialShoot)
                {
                    giveBall = true;
                }
                else
                {
                    giveBall = false;
                }
            }

            // En el juego, solo aplica a escenarios especificos -> Siempre se le da si esta en su posición inicial
            // Si el agente se encuentra en su posición inicial, la tiene que tener
            // Si no tiene seteado un actionPoint, solo se le da la pelota si esta en su posición inicial
            // Si tiene actionpoint, se le puede dar la pelota o no
            if (giveBall)
            {
                IHaveTheBall = true;

                SetAgentAsBallOwner();
            }

            // Without an action point the agent walks to the closest point, and when it was not
            // given the ball the AI manager is told to skip intercept post-processing.
            if (CurrentActionPoint == null)
            {
                if (!giveBall)
                    AIManager.Instance.SetSkipInterceptPostProcessing();

                // Buscamos el actionpoint mas cercano y nos movemos hacia él
                SavedNextPoint = AIManager.Instance.ActionManager.FindClosestPoint(m_transform.position);

                // The walk target is the nearest point on the bounds of the closest point's
                // collider.
                Vector3 target = SavedNextPoint.ClosestPointOnBounds;

                // The agent moves only if it is farther than ERROR_FACTOR from that point, so an
                // agent already on the bound stays where it is.
                if (Vector3.Distance(target, m_transform.position) > SCPublicParams.Instance.ERROR_FACTOR)
                {
                    Move(target, target, MaxSpeed);
                }

                // Starts the fight minigame setup if the next point is a control point with a
                // FightRun minigame.
                CheckAndPreStartFightMinigame();
            }
            else
            {
                // Preparamos la posición de salida en el actionpoint a la posicion actual del agente, este será el punto 
                // al que llegaremos en PrepareControl la primera vez.
                SavedNextPoint.NextPointCollider = CurrentActionPoint.GetComponent<BoxCollider>();
                // This branch writes into the existing SavedNextPoint rather than creating one, so
                // SavedNextPoint has to be assigned before this call.
                SavedNextPoint.ClosestPointOnBounds = gameObject.transform.position;
            }

            // A special-shoot point positions the agent and the ball through SetUpSpecialShoot
            // instead of the hand-off below.
            if (CurrentActionPoint && CurrentActionPoint.IsSpecialShoot)
            {
                SetUpSpecialShoot(CurrentActionPoint);
            }
            else
            {
                if (giveBall)
                {
                    // Both the ball object and the BallController transform are moved onto the
                    // agent's position.
                    Transform newPos = BallController.Instance.transform;

                    Vector3 playerHandPos = transform.position;

                    BallController.Instance.Ball.transform.position = playerHandPos;
                    newPos.position = playerHandPos;

                    if (!CurrentActionPoint)
                    {
                        // Aqui la bola debe estar atada al Player pq no hay un ActionPoint que mueva la bola con el Agente.
                        BallController.Instance.BallAnimatorObject.transform.position = m_transform.position;
                        BallController.Instance.BallAnimatorObject.transform.rotation = m_transform.rotation;

                        // The agent and ball animators get the same trigger so the dribble plays
                        // in sync.
                        Animator.SetTrigger("MoveWithBall");
                        BallController.Instance.BallAnimator.SetTrigger("MoveWithBall");
                        BallController.Instance.InitAnimationMode(BallController.Instance.BallAnimator.transform, false);
                    }

                }
                else
                {
                    // Without the ball, the ball is bound back to the controller's own transform.
                    BallController.Instance.SetBall(BallController.Instance.transform);
                }
            }
        }

        /// <summary>
        /// Set a agent state, sobrepasa las restricciones de los cambios de estados.
        /// </summary>
        /// <param name="newState">Estado al que cambia</param>
        public void SetAgentState(AgentStatus newState)
        {
            // No transition rules are checked; the status is written whatever it was before.
            m_currentAgentStatus = newState;

            if (newState == AgentStatus.SHOOTING)
            {
                Shooting = true;
                StopAgent();
            }
        }

        /// <summary>
        /// Compares this agent with AIManager.TheChosenOne by reference.
        /// </summary>
        public bool AmITheChosenOne()
        {
            return AIManager.Instance.TheChosenOne == this;
        }

        public void Celebrate(Vector3 target)
        {
            // Only stores the flag and the target; the status is not changed, but the flag raises
            // the agent's mass to the maximum.
            Celebrating = true;
            CelebrationTarget = target;
        }

        public void Offside()
        {
            // Order: stop, enter CELEBRATING so Update stops moving it, play a random rage, stop
            // replay recording, send the ball out, raise the Offside event, and fail the sequence
            // after 2 seconds.
            ShowLogMsg("Offside!!");

            StopAgent();
            SetAgentState(AgentStatus.CELEBRATING);
            // The integer Random.Range leaves out its upper bound, so the variation is 1 to 7.
            Animator.SetInteger("CelebrationVariation", UnityEngine.Random.Range(1, 8));
            Animator.SetTrigger("Rage");
            ReplayMNG.Instance.StopRecordingAll();

            Telvano.SS.Ball.BallController.Instance.Ball.MovementMode = BallMovementMode.Out;

            SCEvents.Notify(SCEvents.SCEventTypes.Offside);

            SequenceMNG.Instance.SequenceFail(2f);
        }

        /// <summary>
        /// Move an agent to a target position.
        /// </summary>
        /// <param name="targetPosition">Position where it wants to go.</param>
        /// <param name="moveSpeed">Speed when move.</param>
        public void Move(Vector3 targetPosition, Transform lookAtTransform, float moveSpeed, bool changeState = true, bool restrictedByZone = false)
        {
            // The target is moved to the ground plane. m_direction is the unnormalized vector from
            // the current position, computed once here, so Update keeps driving along this heading
            // until Move is called again.
            targetPosition.y = 0;
            TargetPosition = targetPosition;
            m_direction = TargetPosition - m_transform.position;

            // The transform is tracked every frame by Update. LookAtPosition is reset to zero, so
            // if a null transform is passed the agent turns toward the world origin.
            this.LookAtTransform = lookAtTransform;
            LookAtPosition = Vector3.zero;

            m_targetSpeed = moveSpeed;

            m_restrictedByZone = restrictedByZone;

            // Resetting tiempoMove restarts the acceleration ramp, and clearing m_maxSpeedReached
            // delays braking until the new target speed has been reached.
            tiempoMove = 0;
            m_maxSpeedReached = false;

            // Passing changeState false lets animation events retarget the agent while it stays
            // CONTROLLING, as AgentAnimOnBallControl does.
            if (changeState && m_currentAgentStatus != AgentStatus.CAN_MOVE)
            {
                SetAgentState(AgentStatus.CAN_MOVE);
            }
        }

        /// <summary>
        /// Move an agent to a target position.
        /// </summary>
        /// <param name="targetPosition">Position where it wants to go.</param>
        /// <param name="moveSpeed">Speed when move.</param>
        public void Move(Vector3 targetPosition, Vector3 lookAtPosition, float moveSpeed, bool changeState = true, bool restrictedByZone = false)
        {
            targetPosition.y = 0;
            TargetPosition = targetPosition;
            m_direction = TargetPosition - m_transform.position;

            // Same as the transform overload, but the look target is a fixed point flattened onto
            // the ground.
            LookAtTransform = null;
            lookAtPosition.y = 0;
            LookAtPosition = lookAtPosition;

            m_targetSpeed = moveSpeed;

            m_restrictedByZone = restrictedByZone;

            tiempoMove = 0;
            m_maxSpeedReached = false;

            if (changeState && m_currentAgentStatus != AgentStatus.CAN_MOVE)
            {
                SetAgentState(AgentStatus.CAN_MOVE);
            }
        }

        /// <summary>
        /// Set the position the agent should look at.
        /// </summary>
        /// <param name="lookAtpos">Position to look at.</param>
        public void SetForcedLookAtPosition(Vector3 lookAtpos)
        {
            // Clearing the transform makes Update use this position as the look target.
            LookAtTransform = null;
            lookAtpos.y = 0f;
            LookAtPosition = lookAtpos;
        }

        /// <summary>
        /// Turns the agent at once instead of waiting for the gradual turn in Update.
        /// </summary>
        public void SetRotationDirectly(Vector3 lookAtpos)
        {
            SetForcedLookAtPosition(lookAtpos);
            transform.LookAt(lookAtpos);
        }

        /// <summary>
        /// Set an agent speed, the agent go to this speed and keep it.
        /// </summary>
        /// <param name="value">Speed value.</param>
        public void SetSpeed(float value)
        {
            // Speed is clamped to between 0 and MaxSpeed, for example 12 with a max of 8.8 gives
            // 8.8. The current heading is kept, so at zero velocity the agent stays still even
            // though the target speed changes.
            float clampedSpeed = Mathf.Clamp(value, 0f, MaxSpeed);

            m_targetSpeed = clampedSpeed;
            m_rigidbody.velocity = m_rigidbody.velocity.normalized * clampedSpeed;
            Animator.SetFloat("Velocity", CurrentSpeed);
        }

        /// <summary>
        /// Set an agent speed to a direction, the agent go to this speed and keep it. To change direction the rotation will be changed immediatly.
        /// </summary>
        /// <param name="value">Speed value.</param>
        /// <param name="dir">Direction</param>
        public void SetSpeed(float value, Vector3 dir)
        {
            // The velocity is set to a unit vector first so the one-argument overload has a
            // heading to scale.
            m_rigidbody.velocity = dir.normalized;
            SetSpeed(value);
        }

        public bool IsValidSpeed(float value)
        {
            // Used to accept the speed computed for an interception; infinite or negative results
            // from CalculateSpeed fail this test.
            return value >= 0 && value <= MaxSpeed;
        }

        public bool IsValidHeight(float value)
        {
            // Accepts control heights from 0 up to MAX_HIGH_CONTROL_HEIGHT inclusive.
            return value >= 0 && value <= SCPublicParams.Instance.MAX_HIGH_CONTROL_HEIGHT;
        }

        public float CalculateSpeedToReachBallPoint(BallController.BallPoint ballPoint)
        {
            // Time left is the ball's time to the point minus the time since the ball started, for
            // example 1.4 − 0.6 = 0.8 seconds.
            float normalizedTime = ballPoint.BallTimeToReach - BallController.Instance.ElapsedTimeFromStart;
            // The lerp time is ACCELERATION_LERP_TIME minus the share of max speed already
            // reached: with 0.5 and the agent at half max speed it is 0.5 − 0.5 = 0, which selects
            // the constant-speed formula.
            float normalizedAcceleration = SCPublicParams.Instance.ACCELERATION_LERP_TIME - Mathf.Clamp(CurrentSpeed, 0, MaxSpeed) / MaxSpeed;

            float distance = Vector3.Distance(m_transform.position, ballPoint.XZPoint);

            Telvano.Debugging.Debugger.Log("AGENT", "d: " + distance + " t: " + normalizedTime + " t1:" + normalizedAcceleration + " ballPoint.BallTimeToReach:" + ballPoint.BallTimeToReach + " BallController.Instance.PathDuration:" + BallController.Instance.PathDuration + " BallController.Instance.TimeToPathEnd:" + BallController.Instance.TimeToPathEnd);

            // Distance is measured to the XZ projection of the ball point, so ball height does not
            // lengthen the run.
            return CalculateSpeed(distance, CurrentSpeed, normalizedTime, normalizedAcceleration);
        }

        public float CalculateSpeedToReachBallPointWithOffset(BallController.BallPoint ballPoint, Vector3 ballPointWithOffset)
        {
            float normalizedTime = ballPoint.BallTimeToReach - BallController.Instance.ElapsedTimeFromStart;
            float normalizedAcceleration = SCPublicParams.Instance.ACCELERATION_LERP_TIME - Mathf.Clamp(CurrentSpeed, 0, MaxSpeed) / MaxSpeed;

            float distance = Vector3.Distance(m_transform.position, ballPointWithOffset);

            return CalculateSpeed(distance, CurrentSpeed, normalizedTime, normalizedAcceleration);
        }

        private float CalculateSpeed(float distance, float currentSpeed, float totalTime, float lerpTime)
        {
            // With a lerp time above 0.01 the agent is modelled as accelerating for that time and
            // then cruising: solving distance = v0·T + a·(L·T − L²/2) for a and returning v0 +
            // a·L. Example: distance 10, v0 2, T 2, L 0.5 gives a = 6 / 0.875 ≈ 6.86 and a speed
            // of about 5.43. Otherwise the result is distance / T, so 10 / 2 = 5; zero time gives
            // infinity and negative time a negative speed.
            if (lerpTime > 0.01)
            {
                float a = (distance - currentSpeed * totalTime) / (lerpTime * totalTime - lerpTime * lerpTime / 2f);

                return CurrentSpeed + a * lerpTime;
            }
            else
                return distance / totalTime;
        }

        private void RotateTowards(Vector3 position)
        {
            // Turning is skipped within about 0.32 units (squared length 0.1), where the look
            // direction is too short to be reliable. Each frame slerps by rotation speed ×
            // deltaTime, with a separate speed while carrying the ball.
            Vector3 home = position - m_transform.position;
            if (home.sqrMagnitude > 0.1f)
            {
                Quaternion resultRot = Quaternion.LookRotation((position - m_transform.position).normalized, Vector3.up);

                if (IHaveTheBall)
                    m_transform.rotation = Quaternion.Slerp(m_transform.rotation, resultRot, SCPublicParams.Instance.AGENT_WITH_BALL_ROTATION_SPEED * Time.deltaTime);
                else
                    m_transform.rotation = Quaternion.Slerp(m_transform.rotation, resultRot, SCPublicParams.Instance.AGENT_ROTATION_SPEED * Time.deltaTime);
            }
        }

        void Update()
        {
            // Nothing runs until AIManager reports ready, not even the mass update.
            if (AIManager.Instance.IsReady)
            {
                // Activar el BehaviorTree
                if (BehaviorTree.ExecutionStatus != BehaviorDesigner.Runtime.Tasks.TaskStatus.Running)
                {
                    // The tree is enabled whenever it is not running, because StartWhenEnabled was
                    // turned off in Awake.
                    BehaviorTree.EnableBehavior();
                }

                // Rotar agente
                if (!LockRotation && m_currentAgentStatus == AgentStatus.CAN_MOVE)
                {
                    // The look transform's height is dropped so the agent only turns around the
                    // vertical axis.
                    Vector3 lookPosition = LookAtTransform != null ? new Vector3(LookAtTransform.position.x, 0, LookAtTransform.position.z) : LookAtPosition;

                    RotateTowards(lookPosition);
                    // The signed angle between facing and look direction is kept for the
                    // animator's "Angle" parameter.
                    m_angleDiff = RMath.AngleSigned(m_transform.forward, (lookPosition - m_transform.position).normalized, Vector3.up);
                }

                if (m_currentAgentStatus == AgentStatus.CAN_MOVE)
                {
                    if (IHaveTheBall)
                    {
                        // velocidad siempre adelante
                        float finalSpeed = 0;
                        
                        // Example: speed 2, target 8, dt 0.02 and ACCELERATION_LERP_TIME 0.5 give
                        // t = 0.25 + 0.04 = 0.29 and a speed of 2 + 6 × 0.29 = 3.74. Once t passes
                        // 1 the speed sits at the target, and a zero target leaves the carrier at
                        // speed 0.
                        if (m_targetSpeed > 0f)
                        {
                            // velocidad para aguantar la pelota
                            finalSpeed = Mathf.Lerp(CurrentSpeed, m_targetSpeed, CurrentSpeed / m_targetSpeed + Time.deltaTime / SCPublicParams.Instance.ACCELERATION_LERP_TIME);
                        }

                        // The carrier runs along its own facing, not along m_direction, so its
                        // path bends as it turns.
                        m_rigidbody.velocity = m_transform.forward * finalSpeed;

                        // Sync ball
                        BallController.Instance.BallAnimatorObject.transform.position = m_transform.position;
                        BallController.Instance.BallAnimatorObject.transform.rotation = m_transform.rotation;
                        BallController.Instance.BallAnimator.SetFloat("Velocity", CurrentSpeed);
                    }
                    else
                    {
                        // Check agent is in his zone movements zone
                        if (m_restrictedByZone)
                        {
                            // Interpolating with t = deltaTime gives position + m_direction ×
                            // speed × dt; since m_direction is not normalized, the forecast
                            // reaches farther when the target is far away.
                            Vector3 forecast = Vector3.Lerp(m_transform.position, m_transform.position + m_direction * CurrentSpeed, Time.deltaTime);
                            bool isInZone = MovementZone.IsPointInZone(forecast);

                            if (!isInZone)
                            {
                                // SetSpeed(0) zeroes both the target speed and the velocity, which
                                // halts the agent at the zone border.
                                SetSpeed(0);
                            }
                        }

                        // On the frame where tiempoMove crosses ACCELERATION_LERP_TIME the
                        // velocity snaps to the full target speed along m_direction.
                        if ((tiempoMove < SCPublicParams.Instance.ACCELERATION_LERP_TIME) && ((tiempoMove + Time.deltaTime) >= SCPublicParams.Instance.ACCELERATION_LERP_TIME))
                        {
                            m_rigidbody.velocity = m_direction.normalized * m_targetSpeed;
                        }
                        // The ramp clock stops while root motion drives the animator, so
                        // animation-driven movement does not use up the acceleration time.
                        if (!Animator.applyRootMotion)
                            tiempoMove += Time.deltaTime;

                        // Aceleración del agente (como si hubiera fricción y peso)
                        if (tiempoMove < SCPublicParams.Instance.ACCELERATION_LERP_TIME && m_targetSpeed > 0f)
                        {
                            // The same lerp as for the carrier, but along m_direction; a zero
                            // target speed skips it and goes to the cruise or brake branch.
                            m_rigidbody.velocity = m_direction.normalized * Mathf.Lerp(CurrentSpeed, m_targetSpeed, (m_rigidbody.velocity.magnitude / m_targetSpeed) + Time.deltaTime / SCPublicParams.Instance.ACCELERATION_LERP_TIME);
                        }
                        else
                        {
                            // Braking starts after the target speed has been reached, once the
                            // remaining distance is under DECELERATION_LERP_TIME × target / 2.
                            // That is the distance of a linear slowdown from target to zero, for
                            // example 1 × 8 / 2 = 4 units.
                            if (m_maxSpeedReached && Vector3.Distance(transform.position, TargetPosition) < SCPublicParams.Instance.DECELERATION_LERP_TIME * m_targetSpeed / 2)
                            {
                                // Example with MaxSpeed 8, speed 8, dt 0.02 and
                                // DECELERATION_LERP_TIME 1: t = 0.02, so the speed becomes 8 − 7.5
                                // × 0.02 = 7.85, and the next frame t ≈ 0.039 and about 7.71. The
                                // slowdown grows as speed falls and heads toward 0.5.
                                m_rigidbody.velocity = m_direction.normalized * Mathf.Lerp(MaxSpeed, 0.5f, 1 - (m_rigidbody.velocity.magnitude / MaxSpeed) + Time.deltaTime / SCPublicParams.Instance.DECELERATION_LERP_TIME);
                            }
                            else
                            {
                                // Cruise: full target speed along the fixed heading.
                                m_rigidbody.velocity = m_direction.normalized * m_targetSpeed;
                            }
                        }

                        // Squared lengths are compared to avoid a square root; once set, the flag
                        // stays until the next Move.
                        if (m_rigidbody.velocity.sqrMagnitude >= m_targetSpeed * m_targetSpeed)
                        {
                            m_maxSpeedReached = true;
                        }
                    }



                    // Forzamos la posición Y a 0 para que nunca asciendan o desciendan los jugadores en el eje Y
                    Vector3 lockedPos = m_transform.position;
                    lockedPos.y = 0;
                    m_transform.position = lockedPos;

                    // Clamping to the field happens after the height lock, on the same frame.
                    CheckFieldBounds();

                    // Animator parameters are only updated while time is running.
                    if (TimeScaleHelper.Instance.IsTimeOn)
                    {
                        Animation();
                    }
                }
                // Mass is updated on every ready frame, whatever the status.
                CalculateAgentMass();
            }
        }

        /// <summary>
        /// Seconds of acceleration ramp used since the last Move; only advances while root motion
        /// is off.
        /// </summary>
        float tiempoMove = 0;

        /// <summary>
        /// Tiempo en segundos que tarda en detenerse el agente desde su posición y destino actual
        /// </summary>
        /// <returns></returns>
        public float TimeToArrive()
        {
            // Outside the braking zone the estimate is travel time at target speed plus half the
            // brake time plus any ramp left. Example: 20 units, target 8, DECELERATION_LERP_TIME
            // 1, ACCELERATION_LERP_TIME 0.5 and tiempoMove 0.2 give 2.5 + 0.5 + 0.3 = 3.3 seconds.
            // With a zero target speed the braking zone is empty and the division makes the result
            // infinite.
            float time = 0;

            // Si ya estamos en la distancia de frenado, el tiempo depende de la velocidad actual
            if (Vector3.Distance(transform.position, TargetPosition) < SCPublicParams.Instance.DECELERATION_LERP_TIME * m_targetSpeed / 2)
            {
                // Already braking: the time is the brake time scaled by current speed over
                // MaxSpeed, for example 1 × 4 / 8 = 0.5 seconds.
                time = SCPublicParams.Instance.DECELERATION_LERP_TIME * m_rigidbody.velocity.magnitude / MaxSpeed;
            }
            else
            {
                // Si no todavia estamos frenando, le sumamos la media del tiempo de frenado
                time = Vector3.Distance(transform.position, TargetPosition) / m_targetSpeed + SCPublicParams.Instance.DECELERATION_LERP_TIME / 2;
                // Si no estamos a máxima velocidad todavia, le sumamos el tiempo residual de aceleracion hasta llegar a tiempoMove
                if (tiempoMove < SCPublicParams.Instance.ACCELERATION_LERP_TIME)
                    time += SCPublicParams.Instance.ACCELERATION_LERP_TIME - tiempoMove;
            }

            return time;
        }


        void Animation()
        {
            if (Animator && !ReplayMNG.Instance.Playing)
            {
                // Calcula la dirección relativa: la dirección de este transorm que se pase por parámetro en coordenadas locales.
                Vector3 relativeDir = this.transform.InverseTransformDirection(m_direction).normalized;

                // The direction is sent in the agent's local space, normalized, so the blend tree
                // receives values from −1 to 1.
                Animator.SetFloat("Direction X", relativeDir.x);
                Animator.SetFloat("Direction Z", relativeDir.z);

                // Comprobamos si estamos aplicando el rootmotion, en ese caso la velocidad debe ser la Animationspeed
                if (Animator.applyRootMotion)
                {
                    // Under root motion the rigidbody velocity does not reflect the animated
                    // movement, so MaxSpeed is reported instead.
                    Animator.SetFloat("Velocity", MaxSpeed);
                }
                else
                {
                    Animator.SetFloat("Velocity", CurrentSpeed);
                }

                // m_angleDiff is only refreshed in the CAN_MOVE rotation step or by BallControl.
                Animator.SetFloat("Angle", m_angleDiff);

            }
        }

        void ChangeDirection(float angleDiff)
        {
            // Both animators get the same angle and trigger so the ball keeps up with the turn.
            Animator.SetFloat("Angle", angleDiff);
            BallController.Instance.BallAnimator.SetFloat("Angle", angleDiff);
            Animator.SetTrigger("ChangeDirection");
            BallController.Instance.BallAnimator.SetTrigger("ChangeDirection");
        }

        public bool CheckTargetReached()
        {
            // Reached means within one physics step of travel plus 0.3 units, for example 8 × 0.02
            // + 0.3 = 0.46 units at 8 units per second.
            float epsilon = 0.3f;
            return ((m_rigidbody.velocity.magnitude * Time.fixedDeltaTime) + epsilon) >= Vector3.Distance(m_transform.position, TargetPosition);
        }

        public void StopAgent()
        {
            // With direction and target speed at zero, the CAN_MOVE branch of Update keeps the
            // velocity at zero until the next Move.
            m_direction = Vector3.zero;
            m_targetSpeed = 0;
            m_angleDiff = 0;
            m_rigidbody.velocity = Vector3.zero;
        }

        /// <summary>
        /// Calcula la masa de un agente dependiendo de donde esté la pelota.
        /// </summary>
        private void CalculateAgentMass()
        {
            // Si es el jugador seleccionado, celebra o se desmarca, siempre va a tener la masa máxima.
            // El jugador con la pelota también; el resto depende de su velocidad
            if (AIManager.Instance.TheChosenOne == this || Celebrating || IsDesmarking)
            {
                // The chosen agent, a celebrating agent, a desmarking agent and the ball carrier
                // get AGENT_MAX_MASS squared, for example 10 × 10 = 100.
                m_rigidbody.mass = SCPublicParams.Instance.AGENT_MAX_MASS * SCPublicParams.Instance.AGENT_MAX_MASS;
            }
            else
            {
                if (IHaveTheBall)
                {
                    m_rigidbody.mass = SCPublicParams.Instance.AGENT_MAX_MASS * SCPublicParams.Instance.AGENT_MAX_MASS;
                }
                else
                {
                    // Other agents scale from AGENT_MAX_MASS at rest down to zero at max speed,
                    // for example 10 × (1 − 4 / 8) = 5 at half speed.
                    m_rigidbody.mass = (1 - CurrentSpeed / MaxSpeed) * SCPublicParams.Instance.AGENT_MAX_MASS;
                }
            }
        }

        public void SetDesmarking(Vector3 position)
        {
            DesmarkPoint = position;
            IsDesmarking = true;
        }

        public void StopDesmarking()
        {
            DesmarkPoint = null;
            IsDesmarking = false;
        }

        /// <summary>
        /// Each axis is clamped on its own to AIManager's bounds, for example x 53 with a maximum
        /// of 52 becomes 52 and z is left as it was.
        /// </summary>
        private void CheckFieldBounds()
        {
            // Control del limite máximo en x
            if (transform.position.x > AIManager.Instance.FieldBoundsMaxX)
            {
                transform.position = new Vector3(AIManager.Instance.FieldBoundsMaxX, transform.position.y, transform.position.z);
            }

            // Control del limite mínimo en x
            if (transform.position.x < AIManager.Instance.FieldBoundsMinX)
            {
                transform.position = new Vector3(AIManager.Instance.FieldBoundsMinX, transform.position.y, transform.position.z);
            }

            // Control del limite máximo en z
            if (transform.position.z > AIManager.Instance.FieldBoundsMaxZ)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, AIManager.Instance.FieldBoundsMaxZ);
            }

            // Control del limite mínimo en z
            if (transform.position.z < AIManager.Instance.FieldBoundsMinZ)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, AIManager.Instance.FieldBoundsMinZ);
            }
        }

        public void SetCurrentActionPoint(ActionPoint actionPoint)
        {
            CurrentActionPoint = actionPoint;
        }

        public void SetCurrentControlPoint(ControlPoint controlPoint)
        {
            CurrentControlPoint = controlPoint;
        }

        public void ExecuteActionPoint(ActionPoint actionPoint)
        {
            // Does nothing when offside, after a goal, or after a failed minigame; in that case
            // only a warning is logged.
            if (!IsInOffside && Telvano.SS.Ball.BallController.Instance.Ball.MovementMode != BallMovementMode.Goal && !m_minigameFailed)
            {
                ShowLogMsg("ExecuteActionPoint");
                // Order matters: the point's config is applied before the minigame and the marking
                // agents are told, and the point is recorded as last executed before any shot.
                actionPoint.ApplyConfig();
                actionPoint.NotifyMinigame(this);
                actionPoint.NotifyMarkingAgents();
                LastExecutedActionPoint = actionPoint;

                CurrentAgentShootMode = AgentShootMode.DEFAULT;

                // The target speed is zeroed, but the velocity is only zeroed by the shot or
                // StopAgent calls below.
                m_targetSpeed = 0;

                // With time stop, a regular point shoots at once and a special point waits
                // m_specialShootDelay; desmarking agents are told after the shot has been started.
                if (SoccerCore.UseTimeStop)
                {
                    if (!actionPoint.IsSpecialShoot)
                    {
                        Shoot();
                    }
                    else
                    {
                        StartCoroutine(SpecialShoot(m_specialShootDelay));
                    }

                    actionPoint.NotifyDesmarkingAgents();
                }
                else
                {
                    // Without time stop the ball launch starts right away, so the animation's
                    // stop-time event is told to do nothing.
                    Telvano.SS.Ball.BallController.Instance.InitBallLaunch_NoTimeFreeze(this);
                    IgnoreAnimStopTimeEvent = true;

                    StopAgent();
                }

                // The look target is taken from the point and the agent snaps to face it.
                if (actionPoint.ApplyPlayerLookAt)
                {
                    LookAtTransform = actionPoint.PlayerLookAt.transform;
                    SetRotationDirectly(LookAtTransform.transform.position);
                }
                SSCamera.Instance.ConfigureActionPoint(actionPoint, this, transform.position);
                // Off-camera animation stays on for points that allow a shot and is switched off
                // otherwise.
                if (actionPoint.AllowShoot)
                    AIManager.Instance.EnableOffCameraAnimation();
                else
                    AIManager.Instance.DisableOffCameraAnimation();

                SCEvents.Notify(SCEvents.SCEventTypes.ExecuteActionPoint);
            }
            else
            {
                Telvano.Debugging.Debugger.LogWarning("AGENT", "ExecuteActionPoint no ejecutado IsInOffside:" + IsInOffside);
            }
        }

        public void ExecuteControlPoint(ControlPoint controlPoint)
        {
            if (!IsInOffside)
            {
                ShowLogMsg("ExecuteControlPoint");

                controlPoint.NotifyMinigame(this);
                controlPoint.NotifyMarkingAgents();

                controlPoint.NotifyDesmarkingAgents();

                // The target is the nearest point on the bounds of the control point's action
                // collider.
                Vector3 target = controlPoint.Action.GetComponent<Collider>().ClosestPointOnBounds(transform.position);

                // Minigame mode uses the speed shared by both fighters.
                float speed = IsInMinigameMode ? MinigameSpeed : MaxSpeed;

                Move(target, target, speed);

                // A turn wider than CHANGE_DIRECTION_MIN_ANGLE plays the change-direction
                // animation on both agent and ball.
                float angleDiff = RMath.AngleSigned(m_transform.forward, (TargetPosition - m_transform.position).normalized, Vector3.up);
                if (Mathf.Abs(angleDiff) > SCPublicParams.Instance.CHANGE_DIRECTION_MIN_ANGLE)
                {
                    ChangeDirection(angleDiff);
                }

                // The camera gets half the straight-line time at max speed, for example 10 units
                // at 8 gives 1.25 seconds and a 0.625 second setting.
                float totalTime = Vector3.Distance(transform.position, TargetPosition) / MaxSpeed;
                SSCamera.Instance.ConfigureActionPoint(controlPoint, this, controlPoint.Action, totalTime * 0.5f);

                LastExecutedControlPoint = controlPoint;

                SCEvents.Notify(SCEvents.SCEventTypes.ExecuteControlPoint);
            }
            else
            {
                Telvano.Debugging.Debugger.LogWarning("AGENT", "ExecuteControlPoint no ejecutado IsInOffside:" + IsInOffside);
            }
        }

        public void EnableInteractionPlane(bool enable)
        {
            if (m_planeController != null && m_planeController.Plane != null)
            {
                // Only attackers show the plane; passing false hides it for every agent type.
                m_planeController.Plane.gameObject.SetActive(enable && AgentType == SCTypes.AgentType.Atacante);
            }
        }

        /// <summary>
        /// Desactiva el plano de interacción y notifica que el agente ha recibido la pelota
        /// </summary>
        public void SetAgentAsBallOwner()
        {
            // The plane is hidden before the AI manager is told about the new owner.
            EnableInteractionPlane(false);

            AIManager.Instance.NotifyBallReceived(this);
        }

        /// <summary>
        /// Marca que el agente ya no tiene la pelota y lo registra como último agente con la pelota.
        /// </summary>
        public void SetAgentWithoutBall()
        {
            // Ownership is dropped before this agent is recorded as the last agent with the ball.
            IHaveTheBall = false;

            AIManager.Instance.SetLastAgentWithBall(this);
        }

        /// <summary>
        /// Forces an agent to shoot based on his last executed action point
        /// </summary>
        public void Shoot()
        {
            ShowLogMsg("Shoot");

            // SetAgentState stops the agent as part of entering SHOOTING.
            SetAgentState(AgentStatus.SHOOTING);

            int shootVariation;
            float shootPower;
            bool mirror;
            ActionPoint.ShotType shootType;

            if (IsAttacker)
            {
                // The goal-type flags are cleared because a regular shot is neither a header, a
                // volley nor a scissor kick.
                SequenceMNG.Instance.SequenceResultData.headerGoal = false;
                SequenceMNG.Instance.SequenceResultData.volleyGoal = false;
                SequenceMNG.Instance.SequenceResultData.scissorKickGoal = false;

                // The attacker path reads CurrentActionPoint and its PlayerLookAt without null
                // checks.
                shootType = CurrentActionPoint.ShootType;
                shootPower = CurrentActionPoint.PassPower;

                // Calculamos el ángulo hacia el objetivo.
                float chilenaAngle;
                // The sign of the angle between facing and the look target chooses the mirror and
                // the leg value.
                chilenaAngle = RMath.AngleSigned(m_transform.forward, (CurrentActionPoint.PlayerLookAt.position - m_transform.position).normalized, Vector3.up);

                // Calculamos la pierna de disparo y el espejo.
                int leg;
                // DEFAULT mirrors when the angle is positive with leg value 2; RIGHT never mirrors
                // and picks 3 or 2 from the sign; any other leg mirrors and picks 2 or 3.
                if (CurrentActionPoint.Leg == ActionPoint.ShootingLeg.DEFAULT)
                {
                    mirror = chilenaAngle > 0.0f;
                    leg = 2;
                }
                else if (CurrentActionPoint.Leg == ActionPoint.ShootingLeg.RIGHT)
                {
                    mirror = false;
                    leg = chilenaAngle > 0.0f ? 3 : 2;
                }
                else
                {
                    mirror = true;
                    leg = chilenaAngle > 0.0f ? 2 : 3;
                }

                if (CurrentActionPoint.ShootType == ActionPoint.ShotType.CROSSING_PASS)
                {
                    // The integer Random.Range leaves out its upper bound, so crossing passes use
                    // variation 4 or 5 and shot points 0 or 1; the leg value is used only when no
                    // shot is allowed.
                    shootVariation = Random.Range(4, 6);
                }
                else
                {
                    if (CurrentActionPoint.AllowShoot)
                    {
                        shootVariation = Random.Range(0, 2);
                    }
                    else
                    {
                        shootVariation = leg;
                    }
                }

                SCEvents.Notify(SCEvents.SCEventTypes.AttackAgentShoot);
            }
            else
            {
                // Defenders use a fixed variation, full power and no mirror.
                shootType = ActionPoint.ShotType.DEFAULT;
                shootVariation = 0;
                shootPower = 1f;

                mirror = false;
            }
                       

            // Height is zero so the animator picks a ground kick.
            Animator.SetInteger("ShootVariation", shootVariation);
            Animator.SetFloat("ShootPower", shootPower);
            Animator.SetBool("Mirror", mirror);
            Animator.SetFloat("Height", 0f);

            Animator.SetTrigger("Shoot");
            BallController.Instance.BallAnimator.SetTrigger("Shoot");

            // The ball stops following its animator so the launch can move it.
            BallController.Instance.StopAnimationMode();

            // The slide to the kick offset runs over the following frames, after the triggers
            // above.
            StartCoroutine(ApplyShootOffset(shootType, shootVariation, shootPower, mirror));
        }

        private IEnumerator ApplyShootOffset(ActionPoint.ShotType shootMode, int shootVariation, float shootPower, bool mirror)
        {
            // The offset and slide time come from SCValues for this variation, power and mirror.
            Vector3 offset = SCValues.GetShootOffset(shootVariation, shootPower, mirror);
            float time = SCValues.GetShootDelay(shootVariation, shootPower);

            // The helper is placed at the ball's ground position and faced toward the look target
            // or along the agent's rotation; OffsetGO then takes the offset as its local position
            // and is read back as a world position.
            AIManager.Instance.InterceptionKickHelperGo.transform.position = Telvano.SS.Ball.BallController.Instance.CurrentBallPositionXZ();


            if (IsAttacker && CurrentActionPoint.ApplyPlayerLookAt)
            {
                AIManager.Instance.InterceptionKickHelperGo.transform.LookAt(CurrentActionPoint.PlayerLookAt);
            }
            else
            {
                AIManager.Instance.InterceptionKickHelperGo.transform.rotation = m_transform.rotation;
            }

            AIManager.Instance.OffsetGO.transform.localPosition = offset;

            Vector3 initialPosition = m_transform.position;
            Vector3 targetPosition = AIManager.Instance.OffsetGO.transform.position;

            // Uses scaled Time.time, so the slide pauses while the time scale is zero.
            float startTime = Time.time;
            float elapsedTime;

            // The loop waits a frame before the first move; Vector3.Lerp clamps the fraction, so a
            // zero slide time ends the loop after one frame.
            do
            {
                yield return null;

                elapsedTime = (Time.time - startTime) / time;

                m_transform.position = Vector3.Lerp(initialPosition, targetPosition, elapsedTime);
            } while (elapsedTime < 1.0f);

            // The final snap puts the agent exactly on the target whatever the last fraction was.
            m_transform.position = targetPosition;

        }

        public void SetUpSpecialShoot(ActionPoint actionPoint)
        {
            Vector3 offset = Vector3.zero;
            m_specialShootType = actionPoint.ShootType;
            // Only a LEFT leg mirrors the set piece.
            m_specialShootMirror = actionPoint.Leg == ActionPoint.ShootingLeg.LEFT;

            m_specialShootDelay = SCPublicParams.Instance.SPECIAL_SHOOT_WAITING_TIME;
            bool sameDirection = false;
            float extraAngle = 30f;

            // Free kicks pick a random entry from the whole offset table and keep the default
            // delay.
            if (m_specialShootType == ActionPoint.ShotType.FREEKICK)
            {
                m_specialShoot = Random.Range(0, SCValues.FREEKICK_OFFSET.Length);

                offset = SCValues.FREEKICK_OFFSET[m_specialShoot];
            }
            else if (m_specialShootType == ActionPoint.ShotType.FREEKICK_PASS)
            {
                // A free-kick pass uses the first free-kick offset and no delay.
                m_specialShoot = 0;

                offset = SCValues.FREEKICK_OFFSET[m_specialShoot];

                m_specialShootDelay = 0;
            }
            else if (m_specialShootType == ActionPoint.ShotType.CORNER)
            {
                // Corners pick a random offset, use no delay and add the extra yaw.
                m_specialShoot = Random.Range(0, SCValues.CORNER_OFFSET.Length);

                offset = SCValues.CORNER_OFFSET[m_specialShoot];

                m_specialShootDelay = 0;
                sameDirection = true;
            }
            else if (m_specialShootType == ActionPoint.ShotType.PENALTY)
            {
                // Penalties pick a random offset and start the enemy goalkeeper's penalty
                // animations.
                m_specialShoot = Random.Range(0, SCValues.PENALTY_OFFSET.Length);

                offset = SCValues.PENALTY_OFFSET[m_specialShoot];

                AIManager.Instance.EnemyGoalkeeper.PenaltyAnims();
            }
            else if (m_specialShootType == ActionPoint.ShotType.TRAINING_SPECIAL)
            {
                // A training special uses a single offset and adds the extra yaw; other shot types
                // keep a zero offset and the previous index.
                m_specialShoot = 0;

                offset = SCValues.TRAINING_SPECIAL_OFFSET;

                sameDirection = true;
            }

            if (m_specialShootMirror)
            {
                // Mirroring flips the sideways offset and the yaw, for example (0.5, 0, −1)
                // becomes (−0.5, 0, −1) and 30° becomes −30°.
                offset.x = -offset.x;
                extraAngle = -extraAngle;
            }


            // Sincronizamos posicion de la bola con el jugador
            BallController.Instance.Ball.transform.position = m_transform.position;
            // The ball is moved to the agent first, so the helper starts at the ball and is faced
            // toward the look target.
            AIManager.Instance.InterceptionKickHelperGo.transform.position = Telvano.SS.Ball.BallController.Instance.Ball.transform.position;
            AIManager.Instance.InterceptionKickHelperGo.transform.LookAt(actionPoint.PlayerLookAt);

            // Corners and training specials are turned by a further 30° about the vertical axis.
            if (sameDirection)
            {
                AIManager.Instance.InterceptionKickHelperGo.transform.rotation *= Quaternion.Euler(0, extraAngle, 0);
            }

            AIManager.Instance.OffsetGO.transform.localPosition = offset;
            // The agent takes the offset's world position and the helper's rotation.
            m_transform.position = AIManager.Instance.OffsetGO.transform.position;
            m_transform.rotation = AIManager.Instance.InterceptionKickHelperGo.transform.rotation;

            // Rotation is locked so Update does not turn the agent away from the set-piece facing.
            LockRotation = true;
            SetAgentState(AgentStatus.SPECIAL_SHOOT);

        }
        /// <summary>
        /// WaitForSeconds counts scaled time, so the delay stretches while time is slowed; shot
        /// types without a case below set the parameters but fire no trigger.
        /// </summary>
        public IEnumerator SpecialShoot(float delay)
        {
            // esperamos el delay especifico de SpecialShoot
            yield return new WaitForSeconds(delay);

            // Despues pasamos al estado especial del shoot
            Animator.SetInteger("ShootVariation", m_specialShoot);
            Animator.SetBool("Mirror", m_specialShootMirror);
            if (m_specialShootType == ActionPoint.ShotType.FREEKICK || m_specialShootType == ActionPoint.ShotType.FREEKICK_PASS)
            {
                Animator.SetTrigger("ShootFreekick");
            }
            else if (m_specialShootType == ActionPoint.ShotType.CORNER)
            {
                Animator.SetTrigger("ShootCorner");
            }
            else if (m_specialShootType == ActionPoint.ShotType.PENALTY)
            {
                Animator.SetTrigger("ShootPenalty");
            }
            else if (m_specialShootType == ActionPoint.ShotType.TRAINING_SPECIAL)
            {
                Animator.SetTrigger("ShootTraining");
            }
        }

        private void OnGoalScored()
        {
            // The agent is stopped before the goal flag is set.
            StopAgent();
            GoalScored = true;
        }

        private void AutoPlayShoot()
        {
            // Limpiamos cualquier efecto residual antes de lanzar el coup.
            BallController.Instance.Reset();

            Vector3 destinationShootPoint;

            // Without a current point the destination comes from the ActionPoint on the saved next
            // collider.
            if (CurrentActionPoint == null)
            {
                destinationShootPoint = SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>().AutoplayShootPoint.position;
            }
            else
            {
                destinationShootPoint = CurrentActionPoint.AutoplayShootPoint.position;
            }

            // The same fallback picks the point whose shot type and low-shot flag are used.
            ActionPoint shotPoint = CurrentActionPoint != null ? CurrentActionPoint : SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>();

            // Either point forbidding a shot is enough to turn the shot into a pass.
            if ((CurrentActionPoint != null && !CurrentActionPoint.AllowShoot)
                || (SavedNextPoint.NextPointCollider != null && !SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>().AllowShoot))
            {
                // Si el agente no permite el tiro se hace un pase al tiempo
                SwipeMode passMode = SwipeMode.Default;

                // DEFAULT maps to Default, CROSSING_PASS, FREEKICK and CORNER to Pass, PENALTY to
                // Shoot; other types stay Default.
                if (shotPoint.ShootType == ActionPoint.ShotType.DEFAULT)
                {
                    passMode = SwipeMode.Default;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.CROSSING_PASS)
                {
                    passMode = SwipeMode.Pass;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.FREEKICK)
                {
                    passMode = SwipeMode.Pass;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.CORNER)
                {
                    passMode = SwipeMode.Pass;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.PENALTY)
                {
                    passMode = SwipeMode.Shoot;
                }

                // The launch is set up for this agent before the ball is sent.
                BallController.Instance.AutoplayInitBallLaunch(this);
                BallController.Instance.LaunchBall(destinationShootPoint, passMode, shotPoint.AutoplayLowSoot, false);
            }
            else
            {
                BallController.Instance.AutoplayInitBallLaunch(this);
                BallController.Instance.LaunchBall(destinationShootPoint, SwipeMode.Shoot, shotPoint.AutoplayLowSoot, false);

                // In minigame mode the shot only ends the minigame; otherwise the enemy goalkeeper
                // works out its save from the destination.
                if (IsInMinigameMode)
                    IsInMinigameMode = false;
                else
                    AIManager.Instance.EnemyGoalkeeper.CalcularParadaErronea(destinationShootPoint);
            }

            // The chosen agent is cleared, ownership dropped and the camera switched to following
            // the ball.
            AIManager.Instance.ClearChosenOne();

            SetAgentWithoutBall();

            SSCamera.Instance.FollowBallMode();
        }

        /// <summary>
        /// Like AutoPlayShoot, but it runs after an interception kick: free kicks map to Shoot,
        /// ownership is dropped before each launch, and the goalkeeper is always told on a shot.
        /// </summary>
        private void AutoPlayInterceptionShoot()
        {
            Vector3 destinationShootPoint;

            // Obtener el destino
            if (CurrentActionPoint == null)
            {
                destinationShootPoint = SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>().AutoplayShootPoint.position;
            }
            else
            {
                destinationShootPoint = CurrentActionPoint.AutoplayShootPoint.position;
            }

            // Limpiamos cualquier efecto residual antes de lanzar el coup.
            BallController.Instance.Reset();

            // No stop-time freeze follows an autoplay interception kick, so the animation event is
            // told to do nothing.
            IgnoreAnimStopTimeEvent = true;

            SSCamera.Instance.FollowBallMode();
            // Restores the ball's path-end handling that InterceptionKickChosenAttackerConfig may
            // have told it to skip.
            BallController.Instance.RestoreIgnorePathEndFlag();

            // Lanzamos la bola con los datos obtenidos.
            // Si no se permite ningún disparo el agente le pega un toque dejandola lista para disparar al tiempo
            ActionPoint shotPoint = CurrentActionPoint != null ? CurrentActionPoint : SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>();
            if ((CurrentActionPoint != null && !CurrentActionPoint.AllowShoot)
                || (SavedNextPoint.NextPointCollider != null && !SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>().AllowShoot))
            {
                // Si el agente no permite el tiro se hace un pase al tiempo
                SwipeMode passMode = SwipeMode.Default;

                if (shotPoint.ShootType == ActionPoint.ShotType.DEFAULT)
                {
                    passMode = SwipeMode.Default;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.CROSSING_PASS)
                {
                    passMode = SwipeMode.Pass;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.FREEKICK)
                {
                    // Here a free kick is launched as a shot, unlike in AutoPlayShoot.
                    passMode = SwipeMode.Shoot;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.CORNER)
                {
                    passMode = SwipeMode.Pass;
                }
                if (shotPoint.ShootType == ActionPoint.ShotType.PENALTY)
                {
                    passMode = SwipeMode.Shoot;
                }

                BallController.Instance.AutoplayInitBallLaunch(this);
                // Ownership is dropped before the launch, so the launch runs with this agent
                // recorded as last with the ball.
                SetAgentWithoutBall();
                BallController.Instance.LaunchBall(destinationShootPoint, passMode, shotPoint.AutoplayLowSoot, false);
            }
            else
            {
                BallController.Instance.AutoplayInitBallLaunch(this);

                SetAgentWithoutBall();

                BallController.Instance.LaunchBall(destinationShootPoint, SwipeMode.Shoot, shotPoint.AutoplayLowSoot, false);
                // Unlike AutoPlayShoot, minigame mode does not skip the goalkeeper here.
                AIManager.Instance.EnemyGoalkeeper.CalcularParadaErronea(destinationShootPoint);
            }

            AIManager.Instance.ClearChosenOne();
        }

        public void TryTackle(Agent targetAgent)
        {
            // A tackle is tried only when this agent is not tackling, nobody else is, its role
            // comes at or before DC in the role enum, and the target is SHOOTING.
            if (!IsTackling && !AIManager.Instance.IsSomeoneTackling && Rol <= SCTypes.AgentRol.DC && targetAgent.CurrentAgentStatus == AgentStatus.SHOOTING)
            {
                // The target must be within 3 units.
                float distance = Vector3.Distance(m_transform.position, targetAgent.transform.position);

                if (distance <= 3f)
                {
                    // The AI manager holds one tackling agent at a time; OnTackleFinished releases
                    // it.
                    IsTackling = true;

                    AIManager.Instance.SetAgentTackling(this);
                    
                    // This is the angle between the target's facing and the direction from the
                    // target to this agent, so a small value means this agent stands in front of
                    // it.
                    float angle = Vector3.Angle(targetAgent.transform.position + targetAgent.transform.forward - targetAgent.transform.position, transform.position - targetAgent.transform.position);

                    // Under 25° plays a frontal tackle with variation 0 to 2, otherwise a lateral
                    // tackle.
                    if (angle < 25f)
                    {
                        Animator.SetTrigger("FrontalTackle");
                        Animator.SetInteger("TackleVariation", Random.Range(0, 3));
                    }
                    else
                    {
                        Animator.SetTrigger("LateralTackle");
                        Animator.SetInteger("TackleVariation", Random.Range(0, 1));
                    }
                }
            }
        }

        private void MinigameTackle()
        {
            // The lateral tackle mirrors by MinigameMirrorMode and stops the agent when it ends.
            IsTackling = true;

            Animator.SetBool("Mirror", MinigameMirrorMode);
            Animator.SetTrigger("LateralTackle");
            StopAfterTackling = true;
        }

        public void ForceStandTackle()
        {
            // Frontal tackle with variation 0 that leaves the agent moving when it ends.
            IsTackling = true;

            Animator.SetTrigger("FrontalTackle");
            Animator.SetInteger("TackleVariation", 0);
            StopAfterTackling = false;
        }

        public void OnTackleFinished()
        {
            // Rotation is unlocked and any minigame mode ended before the tackling slot is
            // released.
            IsTackling = false;
            LockRotation = false;

            if (IsInMinigameMode)
                IsInMinigameMode = false;

            AIManager.Instance.SetAgentTackling(null);

            // The stop request is consumed once and then the agent is halted.
            if (StopAfterTackling)
            {
                StopAfterTackling = false;
                StopAgent();
            }
        }

        public bool CheckInterceptionKick(float height, ActionPoint destinationActionPoint)
        {
            // Rejects offside agents, heights between VOLEY_MAX_HEIGHT and HEADSHOOT_MIN_HEIGHT,
            // and destinations that do not allow interception kicks.
            if (IsInOffside || (height > SCPublicParams.Instance.VOLEY_MAX_HEIGHT && height < SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT) || !destinationActionPoint.AllowInterceptionKick)
            {
                return false;
            }
            else
            {
                // Signed angle between the direction to the look target and the agent's facing.
                float playerAngle = RMath.AngleSigned((destinationActionPoint.PlayerLookAt.position - m_transform.position).normalized, m_transform.forward, Vector3.up);

                // Below header height the look target must be within 120° of facing either way,
                // for example 150° fails; at header height or above any angle passes.
                return (height < SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT && playerAngle <= 120f && playerAngle >= -120f)
                    || (height >= SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT);
            }
        }

        public bool CheckDefenderInterceptionKick(float height, Vector3 point)
        {
            // Uses the same height gap as CheckInterceptionKick, but there is no offside or
            // action-point check.
            if (height > SCPublicParams.Instance.VOLEY_MAX_HEIGHT && height < SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT)
            {
                return false;
            }
            else
            {
                // Defenders compare the ball point's direction with the world −Z axis instead of a
                // look target.
                float playerAngle = RMath.AngleSigned((point - m_transform.position).normalized, Vector3.back, Vector3.up);

                return (height < SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT && playerAngle <= 120f && playerAngle >= -120f)
                    || (height >= SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT);
            }
        }

        public void SetDebugPoint(Vector3 point)
        {
            // Does nothing unless DebugTargetPoint is on.
            if (DebugTargetPoint)
            {
                if (DebugTargetPointGO == null)
                {
                    DebugTargetPointGO = new GameObject();
                    DebugTargetPointGO.name = "AgentTargetPoint_" + this.name;
                }

                DebugTargetPointGO.transform.position = point;
            }
        }

        /// <summary>
        /// Execute configuration before interception kick, returns wheter the agent can reach
        /// the ball point or not
        /// </summary>
        /// <returns>True if the agent can reach the ball, otherwise false</returns>
        public bool InterceptionKickInitialConfig(BallController.BallPoint selectedPoint, Vector3 lookAt, ActionPoint destinationActionPoint = null)
        {
            // Runs only when the current point differs from the last executed one or is null;
            // otherwise it returns false and changes nothing.
            if (LastExecutedActionPoint != CurrentActionPoint || CurrentActionPoint == null)
            {
                SetDebugPoint(selectedPoint.Point);

                CurrentInterceptionKickPointType = selectedPoint.Type;

                // Ball height picks the kick, the time to reach becomes the kick duration, and the
                // point becomes the interception point.
                float height = selectedPoint.Point.y;
                float time = selectedPoint.BallTimeToReach;
                Vector3 point = selectedPoint.Point;

                float shootHorizontalDirection = 0.0f;
                float shootVerticalDirection = 0.0f;
                float animDelay = 0.0f;
                float ballYOffset = 0.0f;

                // IK starts off and is turned on only for volleys and scissor kicks.
                m_applyIk = false;

                if (IsAttacker)
                {
                    SequenceMNG.Instance.SequenceResultData.headerGoal = false;
                    SequenceMNG.Instance.SequenceResultData.volleyGoal = false;
                    SequenceMNG.Instance.SequenceResultData.scissorKickGoal = false;
                }

                // Calculamos el angulo entre la dirección a la que el agente mira y la dirección entre la posición de la bola y el último agente en disparar la pelota 
                Vector3 dirAgent = lookAt - point;
                // Needs AIManager.LastAgentWithBall to be set, because its position gives the
                // incoming ball direction.
                Vector3 dirBall = (point - AIManager.Instance.LastAgentWithBall.transform.position);
                // The sign of the angle between look direction and ball direction chooses the
                // volley side and allows a scissor kick.
                float angle = RMath.AngleSigned(dirAgent, dirBall, Vector3.up);

                // Posición final del agente, por defecto en la posición del ball point.
                Vector3 offsetPos = Vector3.zero;
                float finalAngle = 0f;

                // Below the volley band: a plain kick with the first shot offset and event time.
                if (height < SCPublicParams.Instance.VOLEY_MIN_HEIGHT)
                {
                    animDelay = SCValues.SHOOT_01_EVENT_TIME;
                    offsetPos = SCValues.SHOOT_01_OFFSET;
                }
                else if (height >= SCPublicParams.Instance.VOLEY_MIN_HEIGHT && height <= SCPublicParams.Instance.VOLEY_MAX_HEIGHT)
                {
                    if (IsAttacker)
                    {
                        SequenceMNG.Instance.SequenceResultData.volleyGoal = true;
                    }

                    animDelay = SCValues.VOLEY_SHOOT_TIME;

                    // A positive angle picks the left volley with horizontal direction −1, a −45°
                    // turn and left-leg IK.
                    if (angle > 0.0f)
                    {
                        shootHorizontalDirection = -1f;
                        finalAngle = -45f;
                        // Set default position
                        offsetPos = SCValues.OFFSET_LEFT_VOLEY;
                        m_applyIk = true;
                        m_ikRightLeg = false;

                    }

                    // A negative angle picks the right volley with right-leg IK; an angle of
                    // exactly zero leaves the offset at zero and the turn at 0°.
                    if (angle < 0.0f)
                    {
                        shootHorizontalDirection = 1f;
                        finalAngle = 45f;
                        // Set default position
                        offsetPos = SCValues.OFFSET_RIGHT_VOLEY;
                        m_applyIk = true;
                        m_ikRightLeg = true;
                    }
                }
                else if (height >= SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT)
                {

                    // At CHILENA_MIN_HEIGHT or above, with the angle within 55° either way, the
                    // agent does a scissor kick facing away (180°) with left-leg IK.
                    if (height >= SCPublicParams.Instance.CHILENA_MIN_HEIGHT && angle > -55f && angle < 55f)
                    {
                        if (IsAttacker)
                        {
                            SequenceMNG.Instance.SequenceResultData.scissorKickGoal = true;
                        }

                        animDelay = SCValues.CHILENA_SHOOT_TIME;
                        shootVerticalDirection = -1f;

                        // Heights between VOLEY_MAX_HEIGHT and HEADSHOOT_MIN_HEIGHT match no
                        // branch, so offset, delay and directions stay zero; CheckInterceptionKick
                        // rejects that band.
                        finalAngle = 180;
                        offsetPos = SCValues.OFFSET_CHILENA;
                        ballYOffset = SCValues.CHILENA_Y_OFFSET;

                        CurrentAgentShootMode = AgentShootMode.CHILENA_SHOOT;

                        m_applyIk = true;
                        m_ikRightLeg = false;
                    }
                    else
                    {
                        if (IsAttacker)
                        {
                            SequenceMNG.Instance.SequenceResultData.headerGoal = true;
                        }

                        // Headers up to 1.9 units use the standing animation and offsets, higher
                        // ones the jumping set.
                        if (height <= 1.9f)
                        {
                            animDelay = SCValues.HEAD_SHOOT_TIME;
                            offsetPos = SCValues.OFFSET_HEADSHOOT;
                            ballYOffset = SCValues.HEADSHOOT_Y_OFFSET;
                        }
                        else
                        {
                            animDelay = SCValues.HEAD_SHOOT_JUMPING_TIME;
                            offsetPos = SCValues.OFFSET_HEADSHOOT_JUMPING;
                            ballYOffset = SCValues.HEADSHOOT_JUMPING_Y_OFFSET;
                        }

                        shootVerticalDirection = 1f;

                        CurrentAgentShootMode = AgentShootMode.HEAD_SHOOT;
                    }
                }

                ShowLogMsg("InterceptionKick");

                // Ajustamos la posición Y para que no mire al punto de control de la bola, lo forzamos al suelo
                Vector3 lookPosition = point;
                lookPosition.y = 0;

                // The helper is placed at the ball point's ground position facing the look target,
                // so the local offset below is laid out along that line.
                AIManager.Instance.InterceptionKickHelperGo.transform.position = lookPosition;
                AIManager.Instance.InterceptionKickHelperGo.transform.LookAt(lookAt);

                AIManager.Instance.OffsetGO.transform.localPosition = offsetPos;

                // Calculamos la velocidad a la que tiene que ir el agente para golpear la pelota en el punto elegido
                Vector3 ballPoint = AIManager.Instance.OffsetGO.transform.position;
                // Speed is worked out for the offset position, not the ball point itself.
                float speed = CalculateSpeedToReachBallPointWithOffset(selectedPoint, ballPoint);

                // A speed outside 0 to MaxSpeed rejects the kick; the flags, helper transforms,
                // shoot mode and IK choice set above stay changed.
                if (IsValidSpeed(speed))
                {
                    // The look target is turned by finalAngle about the agent, so 180° makes the
                    // agent face straight away from it and ±45° turns it for a volley.
                    Vector3 forcedLookAt = m_transform.position + (Quaternion.Euler(0, finalAngle, 0) * (lookAt - m_transform.position));
                    SetForcedLookAtPosition(forcedLookAt);

                    // Recording the point makes a second call for the same point return false.
                    LastExecutedActionPoint = CurrentActionPoint;
                    // Move takes the target speed computed above and resets the acceleration ramp.
                    Move(AIManager.Instance.OffsetGO.transform.position, LookAtPosition, speed);

                    // The local offset is stored as Offset, the world offset position as
                    // OffsetPos, and the ball's time to reach as Duration.
                    CurrentInterceptionKickData = new InterceptionKickData(height, shootHorizontalDirection, shootVerticalDirection, animDelay, time, point, offsetPos, ballYOffset, AIManager.Instance.OffsetGO.transform.position, destinationActionPoint);

                    // Si puede llegar al punto de la pelota
                    return true;
                }
            }

            // Also returned when the guard above skipped the whole setup.
            return false;
        }

        public bool CheckIfPointIsInterceptable(BallController.BallPoint selectedPoint, Vector3 lookAt, ActionPoint destinationActionPoint = null)
        {
            // Check-only version of the classification in InterceptionKickInitialConfig; it still
            // overwrites the helper transforms and the IK flags.
            float height = selectedPoint.Point.y;
            float time = selectedPoint.BallTimeToReach;
            Vector3 point = selectedPoint.Point;

            // Calculamos el angulo entre la dirección a la que el agente mira y la dirección entre la posición de la bola y el último agente en disparar la pelota 
            Vector3 dirAgent = lookAt - point;
            Vector3 dirBall = (point - AIManager.Instance.LastAgentWithBall.transform.position);
            float angle = RMath.AngleSigned(dirAgent, dirBall, Vector3.up);

            Vector3 offsetPos = Vector3.zero;
            InterceptionKickType kickType = InterceptionKickType.NONE;

            // Same height bands as InterceptionKickInitialConfig, recorded as an
            // InterceptionKickType.
            if (height < SCPublicParams.Instance.VOLEY_MIN_HEIGHT)
            {
                offsetPos = SCValues.SHOOT_01_OFFSET;
                kickType = InterceptionKickType.LOW;
            }
            else if (height >= SCPublicParams.Instance.VOLEY_MIN_HEIGHT && height <= SCPublicParams.Instance.VOLEY_MAX_HEIGHT)
            {
                kickType = InterceptionKickType.MEDIUM;

                // El tipo de volea cambia dependiendo de donde vaya dirigida la bola, si  por la izquierda o por la derecha
                if (angle > 0.0f)
                {
                    offsetPos = SCValues.OFFSET_LEFT_VOLEY;
                    m_applyIk = true;
                    m_ikRightLeg = false;
                }

                if (angle < 0.0f)
                {
                    offsetPos = SCValues.OFFSET_RIGHT_VOLEY;
                    m_applyIk = true;
                    m_ikRightLeg = true;
                }
            }
            else if (height >= SCPublicParams.Instance.HEADSHOOT_MIN_HEIGHT)
            {
                if (height >= SCPublicParams.Instance.CHILENA_MIN_HEIGHT && angle > -55f && angle < 55f)
                {
                    kickType = InterceptionKickType.HIGH_CHILENA;

                    offsetPos = SCValues.OFFSET_CHILENA;
                    m_applyIk = true;
                    m_ikRightLeg = false;
                }
                else
                {
                    kickType = InterceptionKickType.HIGH_HEAD;

                    if (height <= 1.9f)
                    {
                        offsetPos = SCValues.OFFSET_HEADSHOOT;
                    }
                    else
                    {
                        offsetPos = SCValues.OFFSET_HEADSHOOT_JUMPING;
                    }
                }
            }

            // Si tengo destination AP, y es una chilena o una volea, miro a ver si puedo hacerlo.
            if (destinationActionPoint != null)
            {
                // Volleys and scissor kicks are refused when the destination point does not allow
                // a shot; low kicks and headers pass this check.
                if (kickType == InterceptionKickType.MEDIUM || kickType == InterceptionKickType.HIGH_CHILENA)
                {
                    if (!destinationActionPoint.AllowShoot)
                    {                        
                        return false;
                    }
                }
            }



            // Ajustamos la posición Y para que no mire al punto de control de la bola, lo forzamos al suelo
            Vector3 aux = point;
            aux.y = 0;

            // The helper transforms are moved exactly as in the real setup, so the speed matches
            // what a later InterceptionKickInitialConfig would compute.
            AIManager.Instance.InterceptionKickHelperGo.transform.position = aux;
            AIManager.Instance.InterceptionKickHelperGo.transform.LookAt(lookAt);

            AIManager.Instance.OffsetGO.transform.localPosition = offsetPos;

            // Calculamos la velocidad a la que tiene que ir el agente para golpear la pelota en el punto elegido
            Vector3 ballPoint = AIManager.Instance.OffsetGO.transform.position;
            float speed = CalculateSpeedToReachBallPointWithOffset(selectedPoint, ballPoint);

            // True only when the needed speed is between 0 and MaxSpeed.
            return IsValidSpeed(speed);
        }

        public void InterceptionKickChosenAttackerConfig()
        {
            // Runs once per kick: the flag on the kick data blocks repeats until a new
            // InterceptionKickData is stored.
            if (!CurrentInterceptionKickData.BallControllerConfigured)
            {
                Telvano.Debugging.Debugger.Log("AGENT", "InterceptionKickChosenAttackerConfig");

                // When the chosen point is at or just before the path end, the ball is told to
                // skip its next path-end setup.
                if (CurrentInterceptionKickPointType == BallController.BallPoint.PointType.PRE_PATH_END
                    || CurrentInterceptionKickPointType == BallController.BallPoint.PointType.PATH_END)
                {
                    Telvano.SS.Ball.BallController.Instance.IgnoreNextPathEndSetup();
                }

                // The ball controller is set to allow a shot.
                BallController.Instance.AllowShoot = true;

                CurrentInterceptionKickData.BallControllerConfigured = true;

                // With a destination point its config is applied and the camera is set for the
                // kick duration.
                if (CurrentInterceptionKickData.ActionPoint)
                {
                    CurrentInterceptionKickData.ActionPoint.ApplyConfig();
                    SSCamera.Instance.ConfigureActionPoint(CurrentInterceptionKickData.ActionPoint, this, TargetPosition, CurrentInterceptionKickData.Duration, true);
                }
            }
        }

        public IEnumerator StartInterceptionKickAnimationAndPositionLerp()
        {
            // Animator parameters come from the stored kick data; power is fixed at full.
            Animator.SetFloat("Height", CurrentInterceptionKickData.HeightAnimator);
            Animator.SetFloat("ShootVDir", CurrentInterceptionKickData.ShootVDir);
            Animator.SetFloat("ShootHDir", CurrentInterceptionKickData.ShootHDir);
            Animator.SetFloat("ShootPower", 1f);
            // Por defecto en IKm el mirror siempre es false, mirrormode nunca se inicia a true
            Animator.SetBool("Mirror", false);

            Animator.SetTrigger("Shoot");

            // Entering SHOOTING zeroes the velocity so the lerp below alone moves the agent.
            SetAgentState(AgentStatus.SHOOTING);

            // Lerp entre la posición del agente y la posición del offset que se calculo previamente.
            Vector3 startPos = m_transform.position;
            // The horizontal target is the world offset position stored during setup.
            Vector3 finalPos = CurrentInterceptionKickData.OffsetPos;

            // Solo aumentara la altura del offset si el ball Y Offset es mayor que 0
            // En caso contrario la posición se coloca a 0.
            if (CurrentInterceptionKickData.BallYOffset > 0)
            {
                // Para mantener la bola a la altura del punto de intercepción restamos el yoffset en vez de añadirlo.
                finalPos.y = CurrentInterceptionKickData.InterceptionPoint.y - CurrentInterceptionKickData.BallYOffset;
                // Example: an interception height of 2.3 with a 0.4 offset gives 1.9, and any
                // negative result is clamped to the ground.
                finalPos.y = finalPos.y < 0 ? 0 : finalPos.y;
            }
            else
            {
                finalPos.y = 0;
            }

            float elapsedTime = 0f;
            // The fraction is elapsed over AnimDelay, and the first frame uses 0; a zero delay
            // skips the loop and snaps straight to the target.
            while (elapsedTime < CurrentInterceptionKickData.AnimDelay)
            {
                m_transform.position = Vector3.Lerp(startPos, finalPos, elapsedTime / CurrentInterceptionKickData.AnimDelay);
                elapsedTime += Time.deltaTime;

                // The last step does not yield, so the snap below happens on the same frame.
                if (elapsedTime < CurrentInterceptionKickData.AnimDelay)
                {
                    yield return null;
                }
            }

            // The final snap makes up for the fraction never reaching exactly 1 inside the loop.
            m_transform.position = finalPos;

            // IK runs only for attackers outside autoplay, and only for kicks flagged during
            // setup.
            if (m_applyIk && AgentType == SCTypes.AgentType.Atacante && !SequenceMNG.Instance.Autoplay)
            {
                EnableIK(true);
                m_agentIK.ShootIk(m_ikRightLeg);
            }

            // Attackers record their kick pose as a replay frame.
            if (AgentType == SCTypes.AgentType.Atacante)
                GetComponent<RecordableObject>().AddFrame(this.transform.position, this.transform.rotation);

            // Rotation stays locked until the shot-finished animation event.
            LockRotation = true;

            // The attack shot event goes out only for the chosen attacker.
            if (AgentType == SCTypes.AgentType.Atacante && AmITheChosenOne())
            {
                SCEvents.Notify(SCEvents.SCEventTypes.AttackAgentShoot);
            }

        }

        /// <summary>
        /// Este método se ejecuta cuando el agente está a la distancia del InterceptioKick y aplica los valores necesarios
        /// </summary>
        public void InterceptionKickPostConfig(Vector3 interceptPoint, bool allowFly)
        {
            // A finished ball ends the kick before any ownership change.
            if (BallController.Instance.IsDone)
            {
                Telvano.Debugging.Debugger.Log("AGENT", "Ignoramos interception kick. Pelota no disponible: " + BallController.Instance.Ball.MovementMode);
                return;
            }

            // The AI manager learns of the new owner before the local flags are set.
            AIManager.Instance.NotifyBallReceived(this);

            IHaveTheBall = true;
            Shooting = true;

            // A pass is counted only when an earlier holder exists.
            if (IsAttacker && AIManager.Instance.LastAgentWithBall != null)
            {
                SequenceMNG.Instance.SequenceResultData.PassesCounter++;
            }



            SCEvents.Notify(SCEvents.SCEventTypes.AgentInterceptionKick);

            // An autoplay attacker shoots right away and leaves the stop-time event active.
            if (SequenceMNG.Instance.Autoplay && AgentType == SCTypes.AgentType.Atacante)
            {
                IgnoreAnimStopTimeEvent = false;
                AutoPlayInterceptionShoot();
                return;
            }
            else
            {
                // The launch below happens without waiting for the stop-time animation event.
                IgnoreAnimStopTimeEvent = true;

                // With a destination point, the marking and desmarking agents are told and the
                // launch is prepared toward the camera's look target.
                if (CurrentInterceptionKickData.ActionPoint)
                {
                    CurrentInterceptionKickData.ActionPoint.NotifyMarkingAgents();
                    CurrentInterceptionKickData.ActionPoint.NotifyDesmarkingAgents();

                    // The rotation points from the agent to the point's camera look-at target.
                    Quaternion lookAtCacheRotation = Quaternion.LookRotation(CurrentInterceptionKickData.ActionPoint.CameraLookAt.position - transform.position);

                    // Early fix for zero height
                    if (interceptPoint.y - 0.125f < 0)
                    {
                        // Keeps the ball at least 0.125 units high, for example 0.05 becomes
                        // 0.125.
                        interceptPoint.y = 0.125f;
                    }
                    // The ball is placed at the interception point before the launch reads its
                    // position.
                    Telvano.SS.Ball.BallController.Instance.Ball.transform.position = interceptPoint;

                    // The launch starts with the rotation that faces the camera look-at target.
                    BallController.Instance.InitBallLaunch(this, lookAtCacheRotation);


                    // Off-camera animation follows whether the destination allows a shot.
                    if (CurrentInterceptionKickData.ActionPoint.AllowShoot)
                        AIManager.Instance.EnableOffCameraAnimation();
                    else
                        AIManager.Instance.DisableOffCameraAnimation();


                    // The simulation-finished event is raised before time is switched off.
                    SCEvents.Notify(SCEvents.SCEventTypes.ShootSimulationFinished);
                    TimeScaleHelper.Instance.TimeOff();
                }
                else
                {
                    // Without a destination point the ball is cleared at once toward the world −Z
                    // axis.
                    BallController.Instance.StopAnimationMode();
                    BallController.Instance.InitBallLaunch(this);
                    // The target is 30 units along −Z from the agent.
                    BallController.Instance.LaunchBall(m_transform.position + Vector3.back * 30, SwipeMode.Default, false, true, false, false);
                }


            }

            // The callback removes itself on the first launch, so it runs once per kick.
            if (allowFly)
            {
                Telvano.SS.Ball.BallController.Instance.OnBallLaunchedCallback += StartLerpToFloor;
            }
        }

        private void StartLerpToFloor(SwipeMode mode)
        {
            // Removed first so the next launch does not start another drop.
            BallController.Instance.OnBallLaunchedCallback -= StartLerpToFloor;
            StartCoroutine(LerpToFloor());
        }

        private IEnumerator LerpToFloor()
        {
            // Runs for about one second of scaled time.
            float elapsedTime = 0f;
            while (elapsedTime < 1.0f)
            {
                Vector3 targetPosition = transform.position;
                targetPosition.y = 0.0f;

                // Each frame moves toward the ground by a growing fraction, so the drop starts
                // gently and speeds up.
                transform.position = Vector3.Lerp(transform.position, targetPosition, elapsedTime);
                elapsedTime += Time.deltaTime;
                yield return null;
            }
        }

        public void StartWall()
        {
            // Each call picks variation 0 or 1 and a 50 % mirror.
            Animator.SetInteger("WallVariation", UnityEngine.Random.Range(0, 2));
            Animator.SetBool("Mirror", UnityEngine.Random.Range(0, 2) == 0 ? false : true);

            Animator.SetTrigger("Wall");
        }

        public void WallJump()
        {
            // The wall role ends at once; colliders are restored later by Jump.
            Wall = false;
            WallShooting = false;

            StartCoroutine(Jump());
        }

        private IEnumerator Jump()
        {
            // A random wait of up to half a second keeps wall agents from jumping all at once.
            float rnd = UnityEngine.Random.value * 0.5f;

            // Epsilon
            yield return new WaitForSeconds(rnd);

            // After the jump trigger the agent waits 2 seconds before trying to restore its
            // collider.
            Animator.SetTrigger("Jump");
            yield return new WaitForSeconds(2f);

            // The flag is cleared so ActiveCollider runs its polling loop.
            m_colliderRestoredAfterWall = false;
            StartCoroutine(ActiveCollider());
        }

        private IEnumerator ActiveCollider()
        {
            // Polls until no defender is within one unit, then restores the collider.
            while (!m_colliderRestoredAfterWall)
            {
                // The capsule radius goes back from 0.2 to 0.5 and the agent returns to the agent
                // layer.
                if (AIManager.Instance.GetDefendersInRadius(this, 1f).Count == 0)
                {
                    Telvano.Debugging.Debugger.Log("AGENT", "Collider de " + name + " restaurado!.");
                    m_colliderRestoredAfterWall = true;
                    GetComponent<CapsuleCollider>().radius = 0.5f;
                    gameObject.layer = LayerMask.NameToLayer(TAGS.LAYER_AGENT);
                    yield break;
                }
                else
                {
                    // Real time is used, so the polling continues while the time scale is zero.
                    yield return new WaitForSecondsRealtime(0.2f);
                }
            }
        }


        /// <summary>
        /// Chosen during the kick classification and read when the kick lerp ends.
        /// </summary>
        private bool m_applyIk;
        private bool m_ikRightLeg;

        public void EnableIK(bool value)
        {
            // IK is toggled only when the component exists; otherwise an error is logged when
            // logging is on.
            if (m_agentIK)
            {
                m_agentIK.enabled = value;
            }
            else
            {
                ShowLogErrorMsg("m_agentIK es nulo.");
            }
        }

        public void OnReplay(bool forward, float timeMultiplier)
        {
            // Disabling the component stops Update, and the behaviour tree is paused with it.
            enabled = false;
            BehaviorTree.enabled = false;

            // Only trigger colliders are switched off; solid colliders stay on during playback.
            foreach (Collider collider in m_colliders)
            {
                if (collider.isTrigger)
                {
                    collider.enabled = false;
                }
            }
        }

        public void OnReplayFinished()
        {
            // Undoes OnReplay, switching trigger colliders back on.
            enabled = true;
            BehaviorTree.enabled = true;

            foreach (Collider collider in m_colliders)
            {
                if (collider.isTrigger)
                {
                    collider.enabled = true;
                }
            }
        }

        public void OnSaveAgentState()
        {
            Telvano.Debugging.Debugger.Log("REPLAY", "OnSaveAgentState");
            // The snapshot is replaced on every save.
            m_savedAgentState = AgentStateHelper.Instance.GetState(this);
        }

        public void OnRestoreAgentState()
        {
            Telvano.Debugging.Debugger.Log("REPLAY", "OnRestoreAgentState");
            // Only the transform and animator parts of the snapshot are applied.
            AgentStateHelper.Instance.SetAgentState(
                    this,
                    m_savedAgentState,
                    AgentStateHelper.RestoreType.TRANSFORM,
                    AgentStateHelper.RestoreType.ANIMATOR);

            // The interaction plane comes back only for agents without the ball.
            if (!IHaveTheBall)
                EnableInteractionPlane(true);

            // Flags for the interrupted play are cleared so the sequence can run again.
            m_minigameFailed = false;
            ImpossibleControl = false;
            IsTackling = false;
            InterceptionProcessed = false;
            // Root motion is switched off and gravity kept off, then the component and colliders
            // are re-enabled.
            Animator.applyRootMotion = false;

            m_rigidbody.useGravity = false;
            OnReplayFinished();
        }

        #region CONTROL

        /// <summary>
        /// Método que ejecuta el controlado de la pelota por parte del agente, relaliza operaciones dependiendo de la altura de la pelota
        /// y si el jugador va corriendo o está en reposo
        /// </summary>
        /// <param name="height">Altura de control.</param>
        /// <param name="controlMode">Modo de control.</param>
        public void BallControl(float height, BallControlMode controlMode)
        {
            // Any exception is sent to Crashlytics with context and not rethrown, so the caller
            // carries on and the agent can be left half-configured.
            try
            {
                // Control is skipped when the sequence has broken, the ball is done, or the enemy
                // goalkeeper holds it.
                if (!AIManager.Instance.SequenceBreak && !BallController.Instance.IsDone && !AIManager.Instance.EnemyGoalkeeper.GoalKeeperBallOwner)
                {

                    ShowLogMsg("BallControl -> height: " + height);
                    // Ownership is taken and the status set before the control animation is
                    // chosen.
                    SetAgentAsBallOwner();
                    SetAgentState(AgentStatus.CONTROLLING);
                    // Controls clear the stop-time block so the following animation event can act.
                    IgnoreAnimStopTimeEvent = false;

                    // Calculamos el angulo de las dos direcciones: dirección a la que mira el agente y la dirección a la que parece ir la bola
                    if (AgentType == SCTypes.AgentType.Atacante)
                    {
                        // Attackers measure the turn toward the action point's look target, else
                        // the control point's action bounds, else the saved next point.
                        if (CurrentActionPoint != null)
                        {
                            m_angleDiff = RMath.AngleSigned(transform.forward, (CurrentActionPoint.PlayerLookAt.position - transform.position).normalized, Vector3.up);
                        }
                        else if (CurrentControlPoint != null)
                        {
                            m_angleDiff = RMath.AngleSigned(transform.forward, (CurrentControlPoint.Action.GetComponent<BoxCollider>().ClosestPointOnBounds(transform.position) - transform.position).normalized, Vector3.up);
                        }
                        else
                        {
                            m_angleDiff = RMath.AngleSigned(transform.forward, (SavedNextPoint.ClosestPointOnBounds - transform.position).normalized, Vector3.up);
                        }
                    }
                    else
                    {
                        // Defenders measure the turn toward the world −Z axis.
                        m_angleDiff = RMath.AngleSigned(transform.forward, Vector3.back, Vector3.up);
                    }

                    // Without an action point the camera follows the agent.
                    if (CurrentActionPoint == null)
                    {
                        SSCamera.Instance.FollowCharacterMode(transform, false, 0, true);

                        // When the next collider carries an ActionPoint, the camera is set for the
                        // run plus the control animation.
                        if (SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>())
                        {
                            // Example: 8 units at a max speed of 8 is 1 second plus the control
                            // animation time for this height and angle.
                            float totalTime = (Vector3.Distance(transform.position, SavedNextPoint.ClosestPointOnBounds) / MaxSpeed) +
                                                        SCValues.GetControlAnimationDuration(height, m_angleDiff);

                            SSCamera.Instance.ConfigureActionPoint(SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>(),
                                                              this,
                                                              SavedNextPoint.ClosestPointOnBounds,
                                                              totalTime,
                                                              allowInput: true);
                        }
                    }
                    else if (AgentType == SCTypes.AgentType.Atacante)
                    {
                        // An attacker with a point applies it and gives the camera the control
                        // animation time.
                        CurrentActionPoint.ApplyConfig();
                        SSCamera.Instance.ConfigureActionPoint(CurrentActionPoint, this, transform.position,
                                                                                    SCValues.GetControlAnimationDuration(height, m_angleDiff));

                        // Recording the point keeps CurrentActionPoint returning it until a
                        // non-null point is assigned or the shot finishes.
                        ActionPointAtControlStart = CurrentActionPoint;
                    }

                    // Agent and ball animators get the same height and angle.
                    Animator.SetFloat("Height", height);
                    BallController.Instance.BallAnimator.SetFloat("Height", height);

                    Animator.SetFloat("Angle", m_angleDiff);
                    BallController.Instance.BallAnimator.SetFloat("Angle", m_angleDiff);

                    // Cargamos el trigger de control apropiado.
                    if (controlMode == BallControlMode.WAITING_BALL)
                    {
                        // The extra trigger for the control mode fires before the main control
                        // trigger.
                        Animator.SetTrigger("WaitingBall");
                        BallController.Instance.BallAnimator.SetTrigger("WaitingBall");
                    }
                    else if (controlMode == BallControlMode.CHASING_BALL)
                    {
                        Animator.SetTrigger("ChasingBall");
                        BallController.Instance.BallAnimator.SetTrigger("ChasingBall");
                    }

                    Animator.SetTrigger("BallControl");
                    BallController.Instance.BallAnimator.SetTrigger("BallControl");
                }
            }
            catch (Exception e)
            {
                // The error record shows which singletons and points were missing when the
                // exception happened.
                BallControlError ex = new BallControlError();
                
                ex.Height = height;
                ex.ControlMode = controlMode;
                ex.AIManagerIsNull = AIManager.Instance == null;
                ex.BallControllerIsNull = BallController.Instance == null;
                // The goalkeeper is only checked when the manager exists, so building this record
                // does not throw again.
                ex.EnemyGoalKeeperIsNull = (AIManager.Instance != null) && AIManager.Instance.EnemyGoalkeeper == null;
                ex.ActionPointSelected = CurrentActionPoint != null;
                ex.ControlPointSelected = CurrentControlPoint != null;
                ex.SavedNextPointIsNull = SavedNextPoint == null;

                // The record is written with JsonUtility as a custom key before the exception is
                // logged.
                Firebase.Crashlytics.Crashlytics.SetCustomKey("BallControlError", JsonUtility.ToJson(ex));
                Firebase.Crashlytics.Crashlytics.LogException(e);
            }

        }

        /// <summary>
        /// Marked serializable with public fields so JsonUtility writes every field.
        /// </summary>
        [Serializable]
        private class BallControlError
        {
            public float Height;
            public BallControlMode ControlMode;
            public bool AIManagerIsNull;
            public bool BallControllerIsNull;
            public bool EnemyGoalKeeperIsNull;
            public bool ActionPointSelected;
            public bool ControlPointSelected;
            public bool SavedNextPointIsNull;
        }

        #endregion

        #region ANIM_EVENTS
        public void AgentAnimEventStopTime()
        {
            // Ignored when flagged or when time is already off; this keeps a second freeze from
            // happening.
            if (IgnoreAnimStopTimeEvent || !TimeScaleHelper.Instance.IsTimeOn)
            {
                Telvano.Debugging.Debugger.LogError("AGENT", "Ignoramos evento de animación -> IgnoreAnimStopTimeEvent:" + IgnoreAnimStopTimeEvent + " - TimeScaleHelper.Instance.IsTimeOn:" + TimeScaleHelper.Instance.IsTimeOn);
                return;
            }

            // Animation events during replay playback are ignored.
            if (ReplayMNG.Instance.Playing)
            {
                Telvano.Debugging.Debugger.LogError("AGENT", "Ignoramos evento de animación por ReplayMNG.Instance.Playing");
                return;
            }

            // Attackers in autoplay shoot directly; otherwise only a ball carrier freezes time and
            // starts the launch.
            if (AgentType == SCTypes.AgentType.Atacante)
            {
                if (SequenceMNG.Instance.Autoplay)
                {
                    AutoPlayShoot();
                }
                else
                {
                    if (IHaveTheBall)
                    {
                        // Time is frozen before the launch is set up.
                        TimeScaleHelper.Instance.TimeOff();

                        // The launch faces from the ball's current position toward the last
                        // executed point's look target.
                        Quaternion desiredRotation = Quaternion.LookRotation(LastExecutedActionPoint.PlayerLookAt.position - Telvano.SS.Ball.BallController.Instance.CurrentBallPosition());

                        BallController.Instance.InitBallLaunch(this, desiredRotation);

                        SCEvents.Notify(SCEvents.SCEventTypes.ShootSimulationFinished);
                    }
                }
            }
            else
            {
                // Defenders clear the ball 30 units along −Z and give up ownership.
                BallController.Instance.InitBallLaunch(this);
                BallController.Instance.LaunchBall(m_transform.position + Vector3.back * 30, SwipeMode.Default, false, true, false, false);
                SetAgentWithoutBall();
            }
        }

        public void AgentAnimOnBallControl()
        {
            // Events fired while rewinding are only logged.
            if (ReplayMNG.Instance.Playing)
            {
                Telvano.Debugging.Debugger.LogWarning("AGENT", "Se está llamando a un evento de animación mientras se rebobina.");
                return;
            }

            if (!BallController.Instance.IsDone)
            {
                // Root motion takes over movement during the control animation, which also freezes
                // the acceleration ramp in Update.
                Animator.applyRootMotion = true;

                // The ball animator object is put on the agent before the ball enters animation
                // mode.
                BallController.Instance.BallAnimatorObject.transform.position = m_transform.position;
                BallController.Instance.BallAnimatorObject.transform.rotation = m_transform.rotation;

                BallController.Instance.InitAnimationMode(BallController.Instance.BallAnimator.transform, false);

                Vector3 newTargetPosition;

                // Attackers aim at the current point's look target, then the point stored at
                // control start, then the control point's bounds, then the saved next collider's
                // bounds.
                if (AgentType == SCTypes.AgentType.Atacante)
                {
                    if (CurrentActionPoint != null)
                    {
                        newTargetPosition = CurrentActionPoint.PlayerLookAt.position;
                    }
                    else if (ActionPointAtControlStart != null)
                    {
                        newTargetPosition = ActionPointAtControlStart.PlayerLookAt.position;
                    }
                    else if (CurrentControlPoint != null)
                    {
                        newTargetPosition = CurrentControlPoint.Action.GetComponent<Collider>().ClosestPointOnBounds(m_transform.position);
                    }
                    else
                    {
                        newTargetPosition = SavedNextPoint.NextPointCollider.ClosestPointOnBounds(m_transform.position);
                    }

                    // Attackers in offside do not raise the control event.
                    if (!IsInOffside)
                    {
                        SCEvents.Notify(SCEvents.SCEventTypes.AgentControl);
                    }
                }
                else
                {
                    SCEvents.Notify(SCEvents.SCEventTypes.AgentControl);
                    // Calculo del objetivo hacia el que debe ir el agente, debe ir hacia la posición de la bola si no esta delante de él
                    if (m_angleDiff < 60f && m_angleDiff > -60f)
                    {
                        // Defenders keep running forward if the ball came within 60° either way,
                        // otherwise they head 5 units along −Z.
                        newTargetPosition = m_transform.position + m_transform.forward * 5;
                    }
                    else
                    {
                        newTargetPosition = m_transform.position + Vector3.back * 5;
                    }
                }
                // changeState false keeps the agent CONTROLLING while the new heading is set.
                Move(newTargetPosition, newTargetPosition, MaxSpeed, false);
                // Animator parameters are updated at once, not on the next Update.
                Animation();
            }
        }

        public void AgentAnimOnBallControlFinished()
        {
            // Main agent logic
            if (!BallController.Instance.IsDone && !ReplayMNG.Instance.Playing)
            {
                // Runs only while the ball is in play and no replay is playing.
                ShowLogMsg("AgentAnimOnBallControlFinished");

                // The agent takes the ball, root motion is switched off and Update movement
                // resumes.
                IHaveTheBall = true;

                Animator.applyRootMotion = false;
                SetAgentState(AgentStatus.CAN_MOVE);


                // A control counts as a pass when an earlier holder exists.
                if (IsAttacker && AIManager.Instance.LastAgentWithBall != null)
                {
                    SequenceMNG.Instance.SequenceResultData.PassesCounter++;
                }

                BallController.Instance.BallAnimatorObject.transform.position = m_transform.position;
                BallController.Instance.BallAnimatorObject.transform.rotation = m_transform.rotation;

                // Attackers get the default follow camera; defenders get the other follow mode and
                // mark the ball as caught by a defender.
                if (AgentType == SCTypes.AgentType.Atacante)
                {
                    SSCamera.Instance.FollowCharacterMode(transform, false, 0, true);
                }
                else
                {
                    SSCamera.Instance.FollowCharacterMode(transform, true, 0, true);
                    BallController.Instance.BallCatchedByDefender = true;
                }

                // An offside attacker fails only after the control has finished.
                if (IsInOffside)
                {
                    Offside();
                }
            }

        }

        public void AgentAnimOnShootFinished()
        {
            if (ReplayMNG.Instance.Playing)
            {
                return;
            }

            // Ends the shot: ownership, shooting flag, rotation lock, stored control point and
            // stop-time block are all reset.
            IHaveTheBall = false;
            Shooting = false;

            LockRotation = false;

            ActionPointAtControlStart = null;

            IgnoreAnimStopTimeEvent = false;

            SetAgentState(AgentStatus.CAN_MOVE);

            // A defender's finished clearance ends the sequence as a failure, except in training.
            if (AgentType == SCTypes.AgentType.Defensa)
            {
                if (BallController.Instance.BallCatchedByDefender && !(Telvano.SoccerCORE.SoccerCore.IsTraining))
                {
                    DefenderShootSequenceEnd();
                }
            }
        }

        private void DefenderShootSequenceEnd()
        {
            // The flag is cleared first, so a second finished shot does not fail the sequence
            // again.
            Telvano.SS.Ball.BallController.Instance.BallCatchedByDefender = false;
            Telvano.Debugging.Debugger.Log("AGENT", "Evento fallo por despeje de defensa llamado.");

            float t = 0;

            Telvano.SS.CameraSystem.SSCamera.Instance.StopSmoothly(.25f);

            // Autoplay waits for the fade-out time before the fail takes effect.
            if (SequenceMNG.Instance.Autoplay)
            {
                t = SCPublicParams.Instance.FADE_OUT_TIME;
                SequenceMNG.Instance.EndAutoplayFailSequence();
            }

            SequenceMNG.Instance.SequenceFail(t);
            ReplayMNG.Instance.StopRecordingAll();
        }

        /// <summary>
        /// Special shots finish exactly like regular ones.
        /// </summary>
        public void AgentAnimOnSpecialShootFinished()
        {
            AgentAnimOnShootFinished();
        }

        /// <summary>
        /// A finished tackle jump stops the agent.
        /// </summary>
        public void AgentAnimOnTackleJumpFinished()
        {
            StopAgent();
        }

        /// <summary>
        /// Animation event that locks rotation until the shot finishes.
        /// </summary>
        public void OnLockRotationAnimEvent()
        {
            LockRotation = true;
        }


        #endregion

        public void RestoreVelocityAfterRewind(float currentSpeed, Vector3 speedDir, float targetSpeed)
        {
            // Velocity is rebuilt from a speed and a direction, and the direction is normalized
            // here.
            m_rigidbody.velocity = currentSpeed * speedDir.normalized;
            m_targetSpeed = targetSpeed;
        }

        public void StoreInterceptPoint(BallController.BallPoint point)
        {
            // The AI manager keeps one stored point per side, chosen by agent type.
            if (IsAttacker)
            {
                AIManager.Instance.AttackerInterceptPoint = point;
            }
            else
            {
                AIManager.Instance.DefenderInterceptPoint = point;
            }

            StoredInterceptPoint = point;
        }

        public void ClearInterceptPoint()
        {
            StoredInterceptPoint = null;
        }

        public JSONClass GetJson()
        {
            JSONClass agent = new JSONClass();
            // Position and rotation use Unity's default string form, which SetupFromJson parses
            // back with its own helpers.
            agent.Add("position", transform.position.ToString());
            agent.Add("rotation", transform.rotation.ToString());
            // The role is stored as its integer value.
            agent.Add("rol", ((int)Rol).ToString());
            {
                Rect zone = GetComponent<MovementZone>().Area;
                // The zone is written as "x,y,width,height" with invariant culture, for example
                // "-10,5,20,30".
                agent.Add("zone", zone.x.ToString(CultureInfo.InvariantCulture) + "," + zone.y.ToString(CultureInfo.InvariantCulture) + "," + zone.width.ToString(CultureInfo.InvariantCulture) + "," + zone.height.ToString(CultureInfo.InvariantCulture));
            }

            // Attackers store start and player markers plus their id; defenders store their id,
            // who they mark, and the wall flag only when it is true.
            if (AgentType == SCTypes.AgentType.Atacante)
            {
                if (gameObject == SequenceMNG.Instance.StartAgent)
                    agent.Add("start", "true");
                if (gameObject == SequenceMNG.Instance.PlayerAgent)
                    agent.Add("player", "true");
                agent.Add("id", string.Empty + Id);
            }
            else
            {
                if (AgentToMark != null)
                {
                    agent.Add("marking", string.Empty + AgentToMark.Id);
                }
                if (Wall)
                {
                    agent.Add("wall", Wall.ToString());
                }
                agent.Add("id", string.Empty + Id);
            }

            // Stat multipliers are nested as their own object.
            agent.Add("multipliers", GetComponent<AgentStats>().GetJson());

            return agent;
        }

        public void SetupFromJson(JSONClass jsonAgent, bool attack)
        {
            // Position and rotation are read back with the sequence manager's parsers.
            transform.position = SequenceMNG.ParseVector3(jsonAgent["position"]);
            transform.rotation = SequenceMNG.ParseQuaternion(jsonAgent["rotation"]);
            // Enum.Parse accepts the numeric string written by GetJson, for example "3" gives the
            // role with value 3.
            Rol = (SCTypes.AgentRol)Enum.Parse(typeof(SCTypes.AgentRol), jsonAgent["rol"]);
            // The zone string must hold four comma-separated invariant-culture numbers.
            if (!string.IsNullOrEmpty(jsonAgent["zone"].ToString()))
            {
                Rect zone = new Rect();
                string[] parts = jsonAgent["zone"].Value.Split(',');
                zone.x = float.Parse(parts[0], CultureInfo.InvariantCulture);
                zone.y = float.Parse(parts[1], CultureInfo.InvariantCulture);
                zone.width = float.Parse(parts[2], CultureInfo.InvariantCulture);
                zone.height = float.Parse(parts[3], CultureInfo.InvariantCulture);
                GetComponent<MovementZone>().Area = zone;
            }

            if (attack)
            {
                // The presence of a non-empty value, not its content, makes this object the start
                // or player agent.
                if (!string.IsNullOrEmpty(jsonAgent["start"]))
                {
                    SequenceMNG.Instance.StartAgent = gameObject;
                }
                if (!string.IsNullOrEmpty(jsonAgent["player"]))
                {
                    SequenceMNG.Instance.PlayerAgent = gameObject;
                }
                // Attackers without a stored id get −1.
                Id = -1;
                if (!string.IsNullOrEmpty(jsonAgent["id"]))
                {
                    Id = int.Parse(jsonAgent["id"].Value);
                }
                AgentType = SCTypes.AgentType.Atacante;
            }
            else
            {
                // Defenders read the wall flag from "True" or "False".
                if (!string.IsNullOrEmpty(jsonAgent["wall"]))
                {
                    Wall = bool.Parse(jsonAgent["wall"].Value);
                }
                if (!string.IsNullOrEmpty(jsonAgent["marking"]))
                {
                    // The marked attacker is looked up by id among the attack agents, so attackers
                    // have to be loaded first and the id must match one of them.
                    AgentToMark = SequenceMNG.Instance.AttackAgents.Find(go => go.GetComponent<Agent>().Id == int.Parse(jsonAgent["marking"])).GetComponent<Agent>();
                }
                if (!string.IsNullOrEmpty(jsonAgent["id"]))
                {
                    Id = int.Parse(jsonAgent["id"].Value);
                }
                AgentType = SCTypes.AgentType.Defensa;
            }
            // Stat multipliers are applied when present.
            if (!string.IsNullOrEmpty(jsonAgent["multipliers"].ToString()))
            {
                GetComponent<AgentStats>().SetupFromJson(jsonAgent["multipliers"].AsObject);
            }
            // The object is renamed after its role.
            this.gameObject.name = Rol.ToString();
        }

        public void EnableOffCameraAnimation()
        {
            // The animator keeps running off screen, and skinned meshes other than the body, its
            // low version and the fake shadow update their bounds off screen.
            Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            SkinnedMeshRenderer[] meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer mesh in meshes)
            {
                if (mesh.name != AgentModelConfig.Body && mesh.name != AgentModelConfig.Body + "Low01" && mesh.name != AgentModelConfig.FakeShadow)
                {
                    mesh.updateWhenOffscreen = true;
                }
            }
        }

        public void DisableOffCameraAnimation()
        {
            // Off screen only the animator's transform updates are culled, and every skinned mesh,
            // including those left out above, stops updating bounds.
            Animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            SkinnedMeshRenderer[] meshes = GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer mesh in meshes)
            {
                mesh.updateWhenOffscreen = false;
            }
        }

        public void CheckAndPreStartFightMinigame()
        {
            // Only a control point with a FightRun minigame sets up a fight.
            if (SavedNextPoint.IsControlPoint)
            {
                ControlPoint cp = SavedNextPoint.NextPointCollider.GetComponent<ControlPoint>();
                if (cp.Minigame 
                    && cp.Minigame.Minigame == MinigameController.MinigameType.FightRun)
                {
                    // Preparamos al defensor para el combate.
                    Agent defender = cp.Minigame.Defender.GetComponent<Agent>();
                    // The defender enters minigame mode and faces the spot the attacker runs to.
                    defender.IsInMinigameMode = true;

                    defender.SetRotationDirectly(SavedNextPoint.ClosestPointOnBounds);

                    // Ajustamos velocidades.
                    if (MaxSpeed < defender.MaxSpeed)
                    {
                        // Both fighters share the lower max speed, for example 8 against 9 gives
                        // both 8.
                        MinigameSpeed = MaxSpeed;
                        defender.MinigameSpeed = MaxSpeed;
                    }
                    else
                    {
                        MinigameSpeed = defender.MaxSpeed;
                        defender.MinigameSpeed = defender.MaxSpeed;
                    }

                    // Ajustamos animaciones y movimientos.
                    float attackerTime = Vector3.Distance(transform.position, SavedNextPoint.ClosestPointOnBounds) / MaxSpeed;

                    // attackerTime is the run to the control point at full speed, and totalTime
                    // the run to the control point's action collider.
                    float totalTime = Vector3.Distance(transform.position, SavedNextPoint.NextPointCollider.GetComponent<ControlPoint>().Action.GetComponent<Collider>().ClosestPointOnBounds(transform.position)) / MaxSpeed;

                    Vector3 defenderPositionTarget;

                    // Posicionamos el defensor por el lado por el que viene el jugador 
                    if (transform.position.x < defender.transform.position.x)
                    {
                        // The defender waits one unit to the attacker's side and half a unit back,
                        // on the side chosen by comparing x positions.
                        defenderPositionTarget = SavedNextPoint.ClosestPointOnBounds + transform.right - transform.forward * 0.5f;
                    }
                    else
                    {
                        defenderPositionTarget = SavedNextPoint.ClosestPointOnBounds - transform.right - transform.forward * 0.5f;
                    }
                                    
                    // Forzamos que el defensor llegue a donde queremos mientras el atacante se mueve hacia su control point.
                    float defenderSpeed = Vector3.Distance(defender.transform.position, defenderPositionTarget) / attackerTime;
                    // The speed is set so the defender arrives together with the attacker, for
                    // example 6 units over 1.5 seconds gives 4.
                    defender.Move(defenderPositionTarget, defenderPositionTarget, defenderSpeed);
                    
                    SCEvents.Notify(SCEvents.SCEventTypes.MinigamePreStart);

                    // The camera gets both times and whether the tutorial is needed.
                    SSCamera.Instance.FightMinigameMode(totalTime, attackerTime, MinigameConfig.FightMinigameNeedsTutorial);
                }
            }
        }

        public void OnFightMinigameSuccess()
        {
            // A successful fight makes the defender do a standing tackle.
            if(AgentType == SCTypes.AgentType.Defensa)
            {
                ForceStandTackle();
            }
        }

        public void OnFightMinigameFailed(bool hit)
        {
            if (AgentType == SCTypes.AgentType.Atacante)
            {
                // A hit attacker is pushed and stops; otherwise it stumbles, the ball is knocked
                // forward and it runs on 10 units. Both cases lose the ball, fail after 2 seconds
                // and block further action points.
                if (hit)
                {
                    StopAgent();
                    Animator.SetTrigger("Push");
                    SCEvents.Notify(SCEvents.SCEventTypes.BallLost);
                    SequenceMNG.Instance.SequenceFail(2f);
                    m_minigameFailed = true;
                }
                else
                {
                    Animator.SetTrigger("TackleJump");
                    BallController.Instance.StopAnimationMode();
                    BallController.Instance.AddImpulse(transform.forward * 2);

                    Vector3 targetPos = transform.position + transform.forward * 10;
                    Move(targetPos, targetPos, MaxSpeed, false);
                    SCEvents.Notify(SCEvents.SCEventTypes.BallLost);
                    SequenceMNG.Instance.SequenceFail(2f);
                    m_minigameFailed = true;
                }
            }
            else
            {
                // A hit defender falls; otherwise it makes a lateral tackle.
                if (hit)
                {
                    StopAgent();
                    Animator.SetTrigger("Fall");
                }
                else
                {
                    MinigameTackle();
                }
            }
        }

        public void AgentAnimLateralTackleHit()
        {
            // The hit only acts in minigame mode: the ball is knocked 3 units forward, the fight
            // ends and the ball is marked as stolen.
            if (IsInMinigameMode)
            {
                BallController.Instance.AddImpulse(transform.forward * 3);
                IsInMinigameMode = false;
                AgentToFight = null;
                BallController.Instance.BallStoleByDefender = true;
            }
        }

        #endregion

        public void ShowLogMsg(string message)
        {
            // Logs on every call, unlike ShowLogErrorMsg, which checks LogEnabled.
            Telvano.Debugging.Debugger.Log("AGENT", "Agent : " + this.name + " " + message);
        }

        public void ShowLogErrorMsg(string message)
        {
            if (LogEnabled)
            {
                Telvano.Debugging.Debugger.LogError("AGENT", "Agent : " + this.name + " " + message);
            }
        }

        #region CLASS_INTERCEPTION_KICK_DATA


        /// <summary>
        /// Snapshot of one interception kick, built by InterceptionKickInitialConfig and read by
        /// the later kick steps.
        /// </summary>
        public class InterceptionKickData
        {
            public float HeightAnimator;
            public float ShootVDir;
            public float ShootHDir;
            public float AnimDelay;
            public Vector3 InterceptionPoint;
            public Vector3 Offset;
            public Vector3 OffsetPos;
            public float BallYOffset;
            public float Duration;
            public ActionPoint ActionPoint;
            public bool BallControllerConfigured;

            /// <summary>
            /// Arguments are in a different order from the fields: offset goes to Offset, offsetPos
            /// to OffsetPos, and shootHeight to BallYOffset.
            /// </summary>
            public InterceptionKickData(float heightAnimator, float shoothDir, float shootvDir, float delay, float duration, Vector3 point, Vector3 offset, float shootHeight, Vector3 offsetPos, ActionPoint actionPoint, bool ballControllerConfigured = false)
            {
                this.HeightAnimator = heightAnimator;
                this.ShootHDir = shoothDir;
                this.ShootVDir = shootvDir;
                this.AnimDelay = delay;
                this.InterceptionPoint = point;
                this.Offset = offset;
                this.BallYOffset = shootHeight;
                this.OffsetPos = offsetPos;
                this.ActionPoint = actionPoint;
                this.Duration = duration;
                this.BallControllerConfigured = ballControllerConfigured;
            }

            /// <summary>
            /// Offset, Duration and ActionPoint are left out of the text.
            /// </summary>
            public override string ToString()
            {
                string result = "";

                result += "HeightAnimator " + HeightAnimator + "\n";
                result += "ShootVDir " + ShootVDir + "\n";
                result += "ShootHDir " + ShootHDir + "\n";
                result += "AnimDelay " + AnimDelay + "\n";
                result += "InterceptionPoint " + InterceptionPoint + "\n";
                result += "OffsetPos " + OffsetPos + "\n";
                result += "BallYOffset " + BallYOffset;

                return result;
            }
        }

        #endregion
    }
}
