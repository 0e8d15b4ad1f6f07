/*
 * Moves a single scene ball between launch preparation, a scripted curved flight and free physics,
 * and reports what happens to it. InitBallLaunch or one of its variants records the shooting agent
 * and sets up the shoot zone. A swipe-finish or LaunchBall method then classifies the shot, builds
 * m_ballCurve through BallCurves, estimates FinalBallPosition and calls StartPathMode so
 * BallTarget carries the ball along the curve. Path callbacks return the ball to the rigidbody,
 * and collision, goal and out handlers raise SCEvents. Curve creation must come before
 * CalculateFinalPos, and a replay restore leaves a saved position that the next InitBallLaunch
 * uses once.
 */
using UnityEngine;
using System.Collections;
using WhiteCat.Paths;
using System.Collections.Generic;
using Telvano.SS.CameraSystem;
using Telvano.SS.AI;
using Telvano.Debugging;
using static SCTypes;
using Telvano.SoccerCORE;
using Telvano.TimeManagement;
using System.Linq;


namespace Telvano.SS.Ball
{

    public partial class BallController : MonoBehaviour
    {
        /// <summary>
        /// Set by CheckGoalShoot from trigger volumes on a good shot and cleared to NONE by Reset.
        /// Any value other than NONE turns on the stronger slow motion in OnPathHalf,
        /// OnPathFinishing and OnCollision, marks the camera follow as special and is passed to the
        /// goalkeeper's difficulty setup.
        /// </summary>
        public enum GoalShootType
        {
            NONE,
            ACCURATE_SHOT,
            TOP_CORNER_SHOT
        }

        /// <summary>
        /// Snapshot of one swipe launch, stored at the end of OnTouchSwipeFinished when
        /// SaveTouchSwipeParams is set. Its constructor takes the same values, in the same order,
        /// as the parameters of OnTouchSwipeFinishedSimulated.
        /// </summary>
        public struct TouchSwipeParams
        {
            public TouchSwipeParams(Vector3 targetPos, Vector3 pathStartPoint, SwipeMode mode, float effectDirection, float maxEffectDistance)
            {
                TargetPos = targetPos;
                PathStartPoint = pathStartPoint;
                SwipeMode = mode;
                EffectDirection = effectDirection;
                MaxEffectDistance = maxEffectDistance;
            }

            Vector3 TargetPos;
            Vector3 PathStartPoint;
            SwipeMode SwipeMode;
            float EffectDirection;
            float MaxEffectDistance;
        }

        /// <summary>
        /// Written by OnSaveBallState on every replay save. It is read back by OnRestoreBallState
        /// and by the rewind branch of InitBallLaunch, so a rewind restarts the launch from where
        /// the ball was when the state was saved.
        /// </summary>
        public Vector3 BallSavedPosition;
        /// <summary>
        /// Used as the launch rotation after a rewind, and in InitBallLaunch_NoTimeFreeze, whenever
        /// the shooting agent has no current action point to look toward.
        /// </summary>
        public Quaternion BallControllerSavedRotation;
        public bool SaveTouchSwipeParams;
        public TouchSwipeParams SavedTouchSwipeParams;
        /// <summary>
        /// Set to the inverse of showFeedback by OnTouchSwipeCancelled. The Wait coroutine clears
        /// it after 0.25 real-time seconds.
        /// </summary>
        public bool WasLastSwipeCancelled;

        /// <summary>
        /// Assigned in Awake. If more than one controller awakes, the last one wins and every
        /// static Instance user talks to it.
        /// </summary>
        private static BallController m_instance;
        public delegate void OnBallLaunched(SwipeMode mode);
        /// <summary>
        /// Invoked after a launch with the swipe mode actually used, which can differ from the
        /// requested one when an over-long pass is demoted to Default.
        /// </summary>
        public OnBallLaunched OnBallLaunchedCallback;
        public BallTarget BallTarget;
        public BallSim Ball;
        public GameObject BallAnimatorObject;
        public Animator BallAnimator;
        /// <summary>
        /// Trigger volumes tested by CheckGoalShoot through their world bounds. A target inside
        /// topCornerShoots wins over one inside specialShoots.
        /// </summary>
        public List<Collider> specialShoots;
        public List<Collider> topCornerShoots;
        public BallSwipe BallSwipe;
        public BallCurves BallCurves;
        public ShootZone ShootZone;
        public GameObject FakeBall;

        [Header("--State Info")]
        public SwipeMode SwipeMode;
        public float ShootDistance;
        /// <summary>
        /// When set, it replaces the target in OnTouchSwipeFinished after every clamp,
        /// crossing-pass change and bad-shot move. The curve is then built with the action point's
        /// autoplay effect values instead of the swipe's effect.
        /// </summary>
        public Vector3? ForceSwipeTarget = null;

        /// <summary>
        /// PathStartPoint is the launch origin, PathEndPoint the rounded target where the curve
        /// ends (the first bounce), PathTargetPoint the target reported while the ball is in path
        /// mode, and FinalBallPosition the estimated stop point beyond PathEndPoint.
        /// </summary>
        public Vector3 PathEndPoint;
        public Vector3 PathStartPoint;
        public Vector3 PathTargetPoint;
        public Vector3 FinalBallPosition;

        [Header("--Main Settings--")]
        public Vector3 BallPositionOffset = new Vector3(0, 0.125f, 0);
        public float DefaultShoot_LowDistance = 15.0f;

        [Header("--Skill Settings--")]
        public float SkillPower_SpeedScalar = 1.0f;
        public float SkillTechnique_EffectScalar = 1.0f;

        [Header("-- User Feedback --")]
        public BallPrecisionFeedback BallPrecisionFeedback;
        public GameObject BallShootAreaFeedback;

        /// <summary>
        /// When set, it replaces the incoming swipe mode at the start of each swipe-finish method,
        /// before any low-shot or distance rule runs.
        /// </summary>
        public SwipeMode? SwipeModeOverride = null;


        /// <summary>
        /// Together these choose the branch in ConfigureShootZone. OnTouchSwipeFinished sets
        /// m_allowPass back to true on every call, even when it then returns early.
        /// </summary>
        private bool m_allowShoot = true;
        private bool m_allowPass = true;
        /// <summary>
        /// The two low-distance limits are loaded in Awake from SCPublicParams and decide whether a
        /// swipe becomes a low, ground-level trajectory. The shoot-zone values feed ShootZone.Init.
        /// </summary>
        private float m_maxLowPassDistance;
        private float m_maxLowShootDistance;
        private float m_minShootZoneDistance;
        private float m_maxShootZoneDistance;
        private float m_shootZoneAngle;
        /// <summary>
        /// Time.time at the moment StartPathMode ran. It is the base for TimeToPathEnd and
        /// ElapsedTimeFromStart.
        /// </summary>
        private float m_pathStartTime;
        /// <summary>
        /// True for flat, ground-level flights. It changes the CalculateFinalPos multipliers,
        /// zeroes vertical speed in OnPathFinished and BallVelocityPostPathEnd, and stops a
        /// post-bounce marker from being spawned.
        /// </summary>
        private bool m_lowShoot;
        /// <summary>
        /// Reset to 1 by every launch setup and set by the animation-mode methods and
        /// SetBallPosition. In InitBallLaunch_NoTimeFreeze it receives the same value as the invoke
        /// delay.
        /// </summary>
        private float m_ballMovementLerp = 1.0f;

        public bool BallOutsideField;
        public bool BallCatchedByDefender;
        /// <summary>
        /// BallCatchedByDefender stops OnOut from reporting an out.
        /// </summary>
        public bool BallStoleByDefender;
        /// <summary>
        /// Holds the ball position at the last collision with anything other than ground or net.
        /// Reset clears it to null.
        /// </summary>
        public Vector3? LastCollisionPosition = null;

        private GoalShootType m_goalShoot;

        // Debug
        private bool m_enableDebug;
        /// <summary>
        /// True only for shots from OnTouchSwipeFinished that are not bad shots. OnPathHalf then
        /// applies the milder slow motion when no special goal shot was detected.
        /// </summary>
        private bool m_useShootCamera;
        /// <summary>
        /// When true, OnPathFinished skips freeing the ball to physics and restoring the time
        /// scale. Every swipe-finish method clears it.
        /// </summary>
        private bool m_ignorePathEndSetup;
        /// <summary>
        /// Gate checked at the top of OnTouchSwipeFinished and toggled by DisableSwipeFinish and
        /// EnableSwipeFinish.
        /// </summary>
        private bool m_swipeEnabled = true;


        /// <summary>
        /// Set by the launch-setup methods. The swipe-finish methods, ConfigureShootZone and
        /// LaunchBall() dereference it, so one of those setups must run first.
        /// </summary>
        private Agent m_shootingAgent;
        private AgentStats m_shootingAgentStats;

        /// <summary>
        /// One-shot latch so that OnGoal and OnOut each report at most once. It is cleared by the
        /// LaunchRetry event and by OnSequenceLoaded.
        /// </summary>
        private bool m_dontSendEvents;

        //Feedback after ball bounces in a wood
        public GameObject ballPostBounce;
        /// <summary>
        /// At most one marker is alive at a time: CalculateFinalPos destroys the previous one
        /// before it may create another.
        /// </summary>
        private GameObject m_ballPostBounceInstance;

        // Path bounce position
        private Vector3? m_firstBouncePosition;

        // Path
        private Path m_ballCurve;
        /// <summary>
        /// Found by object name "PathEnd" in Start. EnableDebug and CalculateFinalPos move or show
        /// it and its FinalPos child.
        /// </summary>
        private BouncePoint m_bouncePoint;

        // Rebote en palo
        private bool m_woodwork = false;

        // Replay
        private bool m_afterRewind = false;

        /// <summary>
        /// Counts player launches. OnTouchSwipeFinished and OnTouchSwipeFinished_NoTimeFreeze add
        /// one each, and OnSequenceLoaded resets it to zero.
        /// </summary>
        private int m_playerSequenceInteractions;

        public int PlayerSequenceInteractions
        {
            get { return m_playerSequenceInteractions; }
            set { m_playerSequenceInteractions = value; }
        }

        public static BallController Instance
        {
            get { return m_instance; }
        }

        public bool AllowShoot
        {
            get
            {
                return m_allowShoot;
            }
            set
            {
                m_allowShoot = value;
            }
        }

        public bool AllowPass
        {
            get
            {
                return m_allowPass;
            }
            set
            {
                m_allowPass = value;
            }
        }

        public float MaxLowPassDistance
        {
            get
            {
                return m_maxLowPassDistance;
            }
            set
            {
                m_maxLowPassDistance = value;
            }
        }

        public float MaxLowShootDistance
        {
            get
            {
                return m_maxLowShootDistance;
            }
            set
            {
                m_maxLowShootDistance = value;
            }
        }


        public float MinShootZoneDistance
        {
            get
            {
                return m_minShootZoneDistance;
            }
            set
            {
                m_minShootZoneDistance = value;
            }
        }

        public float MaxShootZoneDistance
        {
            get
            {
                return m_maxShootZoneDistance;
            }
            set
            {
                m_maxShootZoneDistance = value;
            }
        }

        public float ShootZoneAngle
        {
            get
            {
                return m_shootZoneAngle;
            }
            set
            {
                m_shootZoneAngle = value;
            }
        }

        public bool IsInInitPosition
        {
            get
            {
                // Compares the controller transform with the origin using Unity's Vector3
                // equality, which accepts positions within a tiny tolerance.
                return transform.position == Vector3.zero;
            }
        }

        public bool IsLowShoot
        {
            get
            {
                return m_lowShoot;
            }
        }

        public float PathLength
        {
            get
            {
                if (m_ballCurve != null)
                {
                    return m_ballCurve.length;
                }
                else
                {
                    return 0.0f;
                }
            }
        }

        /// <summary>
        /// Goal, Out and GoalKeeper are the ball modes after which launches and animations no
        /// longer move it. InitAnimationMode and OnPathFinished check this before changing the
        /// mode.
        /// </summary>
        public bool IsDone
        {
            get
            {
                return Ball.MovementMode == BallMovementMode.Goal || Ball.MovementMode == BallMovementMode.Out || Ball.MovementMode == BallMovementMode.GoalKeeper;
            }
        }

        public float PathDuration
        {
            get
            {
                return BallTarget.PathDuration;
            }
        }

        public float TimeToPathEnd
        {
            get
            {
                // Example: a path started at 10.0 s that lasts 1.5 s, read at 11.0 s, gives 0.5.
                // Past the end the negative result is clamped to 0.
                float t = m_pathStartTime + BallTarget.PathDuration - Time.time;
                return t >= 0 ? t : 0;
            }
        }

        public float BallVelocity
        {
            get
            {
                // Average flight speed over the current path. For example, a 30 m path with a 1.5
                // s duration gives 20.
                return BallTarget.PathMover.path.length / BallTarget.PathDuration;
            }
        }

        public float BallVelocityPostPathEnd
        {
            get
            {
                // Estimates the speed with which the ball leaves PathEndPoint. The displacement
                // from the controller (the launch origin) to PathEndPoint is turned into a speed
                // per fixed step and divided over all fixed steps but one, then redirected along
                // the flat final direction. Example: 1.0 s duration and 0.02 fixed step give 50
                // steps; a 24 m displacement gives 1200 / 49 ≈ 24.5. A low shot keeps 24.5;
                // otherwise a vertical -4.8 is added, giving about 24.97.
                float numOfFixedFrameInPath = PathDuration / Time.fixedDeltaTime;
                Vector3 finalVelocity = (PathEndPoint - transform.position) / Time.fixedDeltaTime;
                finalVelocity = finalVelocity / (numOfFixedFrameInPath - 1);
                finalVelocity = finalVelocity.magnitude * GetFinalDirection();

                if (m_lowShoot)
                {
                    finalVelocity = new Vector3(finalVelocity.x, 0, finalVelocity.z);
                }
                else
                {
                    finalVelocity = new Vector3(finalVelocity.x, -4.8f, finalVelocity.z);
                }

                return finalVelocity.magnitude;
            }
        }

        public float ElapsedTimeFromStart
        {
            get
            {
                return Time.time - m_pathStartTime;
            }
        }

        public float BallMovementLerp
        {
            get
            {
                return m_ballMovementLerp;
            }
            set
            {
                m_ballMovementLerp = value;
            }
        }

        public Agent ShootingAgent
        {
            get
            {
                return m_shootingAgent;
            }
        }

        public GoalShootType GoalShoot
        {
            get
            {
                return m_goalShoot;
            }
        }

        public void EnableDebug(bool enabled)
        {
            // Shows or hides the bounce marker, the final-position marker and the target mesh. It
            // needs m_bouncePoint, which Start assigns just before calling this.
            m_bouncePoint.GetComponent<MeshRenderer>().enabled = enabled;
            m_bouncePoint.FinalPos.GetComponent<MeshRenderer>().enabled = enabled;
            this.BallTarget.GetComponent<MeshRenderer>().enabled = enabled;
        }

        void Awake()
        {
            // Set in Awake so that other components' Start methods can already reach Instance and
            // the low-distance limits.
            m_instance = this;
            MaxLowShootDistance = SCPublicParams.Instance.MAX_LOW_SHOOT_DISTANCE;
            MaxLowPassDistance = SCPublicParams.Instance.SHOOTZONE_MAX_DEFAULT_LOWPASS_DIST;
        }

        void Start()
        {
            // The bounce marker is found by name, so the scene must contain an object called
            // "PathEnd" with a BouncePoint component.
            m_bouncePoint = GameObject.Find("PathEnd").GetComponent<BouncePoint>();

            EnableDebug(SCPublicParams.Instance.BALL_DEBUG);

            // Each subscription made here is removed in OnDestroy. A new subscription needs a
            // matching unsubscribe there.
            ReplayMNG.Instance.OnSaveStateAllCallback += OnSaveBallState;
            ReplayMNG.Instance.OnRestoreStateAllCallback += OnRestoreBallState;

            SCEvents.Subscribe(SCEvents.SCEventTypes.BallCollidedPost, SetWoodworkFlag);
            SCEvents.Subscribe(SCEvents.SCEventTypes.BallLaunched, ResetWoodworkFlag);
            SCEvents.Subscribe(SCEvents.SCEventTypes.LaunchRetry, EnableSendEvents);
            SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceEnd, Reset);
        }

        public void Reset()
        {
            // Clears velocity, ownership, trail, BallSim coroutines, goal classification and swipe
            // mode and returns the ball to Init. It also runs on every SequenceEnd event.
            // m_ballCurve and the path points are left as they are.
            Telvano.Debugging.Debugger.Log("BALL", "RESET BALL");
            Ball.BallRigidbody.velocity = Vector3.zero;
            Ball.BallRigidbody.angularVelocity = Vector3.zero;
            Ball.BallCollider.enabled = true;
            Ball.OwnerAgent = null;
            Ball.BallTrailRenderer.enabled = false;
            Ball.BallTrailRenderer.time = 0.0f;
            Ball.StopAllCoroutines();
            m_goalShoot = GoalShootType.NONE;
            SwipeMode = SwipeMode.Default;
            Ball.MovementMode = BallMovementMode.Init;
            Ball.BallCollider.isTrigger = false;
            LastCollisionPosition = null;

            BallTarget.StopFollow();
        }

        public void ResetBallAnimator()
        {
            BallAnimator.Play("Idle");
            BallAnimator.ResetTrigger("BallControl");
            BallAnimator.ResetTrigger("Shoot");
            BallAnimator.ResetTrigger("MoveWithBall");
        }

        public void OnDestroy()
        {
            ReplayMNG.Instance.OnSaveStateAllCallback -= OnSaveBallState;
            ReplayMNG.Instance.OnRestoreStateAllCallback -= OnRestoreBallState;

            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallCollidedPost, SetWoodworkFlag);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallLaunched, ResetWoodworkFlag);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.LaunchRetry, EnableSendEvents);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceEnd, Reset);
        }

        public void OnSequenceLoaded()
        {
            Reset();
            // Besides resetting the ball, this stops this controller's own coroutines (delayed
            // launches, camera setup, delayed recording stop) and reopens the goal/out latch for
            // the new sequence.
            StopAllCoroutines();
            m_dontSendEvents = false;
            m_playerSequenceInteractions = 0;
        }

        public Vector3 CurrentBallPosition()
        {
            return Ball.transform.position;
        }

        public Vector3 CurrentBallPositionXZ()
        {
            // Ball position projected onto the ground plane by dropping its height.
            Vector3 newPos = Ball.transform.position;
            newPos.y = 0;
            return newPos;
        }

        public Vector3? FirstBouncePosition()
        {
            return m_firstBouncePosition;
        }

        public float GetIntersectionLength(Vector3 p_vPos)
        {
            // Finds the curve location closest to the point, then the curve length from the start
            // up to that location. m_ballCurve must have been built by a launch first.
            var l = m_ballCurve.GetClosestLocation(p_vPos, 1f, Space.World);
            return m_ballCurve.GetLength(l, Space.World);
        }

        public Vector3 GetClosestPointFromCurve(Vector3 p_vPos)
        {
            var l = m_ballCurve.GetClosestLocation(p_vPos, 1f, Space.World);
            return m_ballCurve.GetPoint(l, Space.World);
        }

        public Vector3[] GetClosestPointsFromCurve(Vector3[] p_vPos)
        {
            // Returns one curve point for each input position, in the same order, by projecting
            // every position onto m_ballCurve.
            var posibleBallresOtherPos = m_ballCurve.GetClosestLocations(p_vPos, 1f, Space.World);
            var posibleBallsinCurve = new Vector3[posibleBallresOtherPos.Length];
            for (int i = 0; i < posibleBallresOtherPos.Length; i++)
            {
                posibleBallsinCurve[i] = m_ballCurve.GetPoint(posibleBallresOtherPos[i], Space.World);
            }

            return posibleBallsinCurve;
        }

        public BallPoint[] GetPathInterestingPoints()
        {
            // Predicts where and when the ball can be reached, in three stages: samples along the
            // curve before PathEndPoint, the end point itself, and points on a decelerating
            // straight roll toward FinalBallPosition. Each stage keeps only points at or below
            // UNREACHABLE_HEIGHT that lie inside the field. Indices continue across the stages.
            bool debugPoints = false;

            List<BallPoint> neededPoints = new List<BallPoint>();

            // ALL PATH POINTS
            float pathProportionStart = 0.1f;
            float step = 0.05f;
            float pathProportionEnd = 1.0f;
            // Samples from 10% of the way along the path, in 5% steps, up to just below 100%. Each
            // sample's time is its fraction times PathDuration, a linear estimate along the path.
            var points = GetPathPoints(pathProportionStart, pathProportionEnd, step);

            int i;
            float timeIterator = pathProportionStart;

            // A launch that begins and ends at the same point (as after SetBall) has no path to
            // sample, so the result is empty.
            if (PathStartPoint == PathEndPoint) return neededPoints.ToArray();

            //pre path end
            for (i = 0; i < points.Length; i++)
            {
                if (debugPoints)
                {
                    var go = new GameObject();
                    go.transform.position = points[i];
                    go.name = "PrePathend - points[" + i + "]";
                }

                if (points[i].y <= SCPublicParams.Instance.UNREACHABLE_HEIGHT && AIManager.Instance.IsPointInsideField(points[i]))
                {
                    Debugger.Log("AGENT", "GetPathInterestingPoints: points[" + i + "]):" + points[i] + " - time: " + timeIterator * PathDuration);
                    neededPoints.Add(new BallPoint(BallPoint.PointType.PRE_PATH_END, points[i], timeIterator * PathDuration, i));
                }

                timeIterator += step;
            }

            //path end
            if (BallController.Instance.PathEndPoint.y <= SCPublicParams.Instance.UNREACHABLE_HEIGHT && AIManager.Instance.IsPointInsideField(BallController.Instance.PathEndPoint))
            {

                if (debugPoints)
                {
                    var go = new GameObject();
                    go.transform.position = BallController.Instance.PathEndPoint;
                    go.name = "PATHEND - points[" + i + "] - time: " + PathDuration;
                }

                // The end point's index i equals the number of sampled points, so it comes right
                // after the last pre-end index even when some samples were filtered out.
                neededPoints.Add(new BallPoint(BallPoint.PointType.PATH_END, BallController.Instance.PathEndPoint, PathDuration, i));
            }

            //post path end

            Vector3 postPathendNormalizedDirection = (Instance.FinalBallPosition - Instance.PathEndPoint).normalized;
            // After the path end the ball is modelled as rolling in a straight line along the
            // direction to FinalBallPosition, starting at PathEndPoint.
            Vector3 initPos = Instance.PathEndPoint;

            float initVel = BallVelocityPostPathEnd;
            // Constant deceleration chosen so that the roll, started at BallVelocityPostPathEnd,
            // stops exactly at FinalBallPosition: a = -v² / (2d). Example: v = 10 and d = 20 give
            // a = -2.5.
            float a = -(BallVelocityPostPathEnd * BallVelocityPostPathEnd) / (2 * (Instance.FinalBallPosition - Instance.PathEndPoint).magnitude);
            var k = 0.5f * a;
            var b = BallVelocityPostPathEnd;

            // Time to stop, t = -v / a = 2d / v. With the numbers above: t = 4 s, and samples fall
            // every 0.2 s.
            var t = -b / (2 * k);
            var maxTime = t;
            var postPathendTimeInterval = maxTime / 20;

            var postPathendTimeIterator = postPathendTimeInterval;
            var j = 1;
            while (postPathendTimeIterator < maxTime)
            {
                // Distance rolled after t seconds, s = v·t + ½·a·t². At t = 2 s with the example:
                // 20 − 5 = 15 m along the direction.
                float space = initVel * postPathendTimeIterator + 0.5f * a * postPathendTimeIterator * postPathendTimeIterator;
                Vector3 pos = initPos + postPathendNormalizedDirection * space;

                // Times after the path end are measured from the launch, so PathDuration is added
                // to the roll time.
                float finalPositionTime = Instance.PathDuration + postPathendTimeIterator;
                if (pos.y <= SCPublicParams.Instance.UNREACHABLE_HEIGHT && AIManager.Instance.IsPointInsideField(pos))
                {
                    neededPoints.Add(new BallPoint(BallPoint.PointType.POST_PATH_END, pos, finalPositionTime, i + j));
                }


                if (debugPoints)
                {
                    var go = new GameObject();
                    go.transform.position = pos;
                    go.name = "PostPathend - points[" + (i + j) + "]  - time: " + finalPositionTime;
                }

                j++;
                postPathendTimeIterator += postPathendTimeInterval;
            }

            if (AIManager.Instance.IsPointInsideField(FinalBallPosition))
            {
                if (debugPoints)
                {
                    var go = new GameObject();
                    go.transform.position = FinalBallPosition;
                    go.name = "FINAL - points[" + (i + 10) + "]";
                }
                // The stop position is added only when it is inside the field; no height check is
                // applied. Its index is fixed at i + 10.
                neededPoints.Add(new BallPoint(BallPoint.PointType.FINAL_BALL_POS, FinalBallPosition, TimeToPathEnd + maxTime, i + 10));
            }


            return neededPoints.ToArray();
        }

        public Vector3 GetRelevantBallPosition()
        {
            // While the ball is on its path, AI callers get the intended target instead of the
            // moving ball.
            if (Ball.MovementMode == BallMovementMode.Path)
            {
                return Instance.PathTargetPoint;
            }
            else
            {
                return Ball.transform.position;
            }
        }

        public BallPostBounce GetPostBounceInstance()
        {
            if (m_ballPostBounceInstance != null)
            {
                // The marker exists only after a non-shoot, non-low launch (see
                // CalculateFinalPos). Otherwise this returns null.
                return m_ballPostBounceInstance.GetComponent<BallPostBounce>();
            }
            else
            {
                return null;
            }
        }

        public Vector3 GetFinalDirection()
        {
            // Takes the curve points 1 length unit before the end and at the end, drops the
            // vertical part and normalizes. The result is the direction the ball keeps after
            // landing. A path ending straight down gives a zero vector.
            var p = m_ballCurve.GetPoint(m_ballCurve.GetLocationByLength(m_ballCurve.length - 1, -1, Space.World), Space.World);
            var l = m_ballCurve.GetPoint(m_ballCurve.GetLocationByLength(m_ballCurve.length, -1, Space.World), Space.World);
            var dir = l - p;
            dir.y = 0;
            return dir.normalized;
        }

        public Vector3[] GetPathPoints(float pathProportionStart, float pathProportionEnd, float step)
        {
            // Samples the straight line from PathStartPoint to PathEndPoint at fractions start,
            // start+step, ... below end, then projects each sample onto the curve. It returns an
            // empty array when start and end coincide, and null, after logging an error, when
            // pathProportionEnd is not greater than pathProportionStart.
            Debugger.Log("AGENT", "GetPathPoints: pathProportionStart:" + pathProportionStart + " - pathProportionEnd:" + pathProportionEnd);
            if (PathStartPoint == PathEndPoint) return new Vector3[0];

            if (pathProportionEnd > pathProportionStart)
            {
                List<Vector3> pointsToInterpolate = new List<Vector3>();
                float i;
                for (i = pathProportionStart; i < pathProportionEnd; i += step)
                {
                    Debugger.Log("AGENT", "GetPathPoints: Vector3.Lerp(" + PathStartPoint + ", " + PathEndPoint + ", " + i + "):" + Vector3.Lerp(PathStartPoint, PathEndPoint, i));
                    pointsToInterpolate.Add(Vector3.Lerp(PathStartPoint, PathEndPoint, i));
                }

                Vector3[] points = GetClosestPointsFromCurve(pointsToInterpolate.ToArray());

                return points;

            }
            else
            {
                Debug.LogError("pathProportionEnd es menor o igual  que pathProportionStart, retrasado <3 <3");
            }

            return null;
        }

        void ConfigureShootZone(bool fromRewind = false)
        {
            // Defenders get no shoot zone. Otherwise the action point comes from the agent's
            // current action point, falling back to its interception kick data.
            if (m_shootingAgent.IsDefender) return;

            ActionPoint actionPoint = null;
            if (m_shootingAgent.CurrentActionPoint != null)
            {
                actionPoint = m_shootingAgent.CurrentActionPoint; // actionPoint data 
            }
            else if (m_shootingAgent.CurrentInterceptionKickData != null && m_shootingAgent.CurrentInterceptionKickData.ActionPoint != null)
            {
                actionPoint = m_shootingAgent.CurrentInterceptionKickData.ActionPoint;
            }
            else
            {
                Debug.LogError("ConfigureShootZone: No hay action point asignado para configurar la zona de disparo");
                // Without an action point only the no-pass branch can continue, because it is the
                // only branch that does not read actionPoint fields.
                if (m_allowPass) return;
            }

            if (m_allowPass)
            {
                if (AllowShoot)
                {
                    // MaxDistance is measured from the action point along its look direction. It
                    // is then re-expressed as the distance from the agent to that far point.
                    // Example: with the agent standing on the action point and MaxDistance 20, the
                    // result stays 20.
                    if (actionPoint.ApplyMaxDistance)
                    {
                        MaxShootZoneDistance = actionPoint.MaxDistance;
                        var dir = actionPoint.PlayerLookAt.position - actionPoint.transform.position;
                        Vector3 desp = dir.normalized * MaxShootZoneDistance;
                        Debug.DrawLine(actionPoint.transform.position, actionPoint.transform.position + desp, Color.gray, 4.0f);
                        MaxShootZoneDistance = Vector3.Distance(m_shootingAgent.transform.position, actionPoint.transform.position + desp);
                    }

                    bool showShootZone = !m_shootingAgent.IsDefender && SoccerCore.ShowShootZone;
                    ShootZone.Init(this.transform, actionPoint, showShootZone, m_allowPass, MaxLowPassDistance, MinShootZoneDistance, MaxShootZoneDistance, ShootZoneAngle);
                }
                else
                {
                    // With shooting disallowed, the zone is the same as in the shoot branch when
                    // an attacking teammate lies ahead along the camera look direction. Otherwise
                    // the camera yaw is corrected (except after a rewind) and the zone is turned
                    // by half that correction.
                    if (SSCamera.Instance.IsThereAnyAttackAgent(transform.position, (actionPoint.CameraLookAtPosition - transform.position).normalized, actionPoint))
                    {
                        if (actionPoint.ApplyMaxDistance)
                        {
                            MaxShootZoneDistance = actionPoint.MaxDistance;
                            var desp = (actionPoint.PlayerLookAt.position - actionPoint.transform.position).normalized * MaxShootZoneDistance;
                            Debug.DrawLine(actionPoint.transform.position, actionPoint.transform.position + desp, Color.gray, 4.0f);
                            MaxShootZoneDistance = Vector3.Distance(m_shootingAgent.transform.position, actionPoint.transform.position + desp);
                        }

                        bool showShootZone = !m_shootingAgent.IsDefender && SoccerCore.ShowShootZone;
                        ShootZone.Init(this.transform, actionPoint, showShootZone, m_allowPass, MaxLowPassDistance, MinShootZoneDistance, MaxShootZoneDistance, ShootZoneAngle);
                    }
                    else
                    {
                        bool showShootZone = !m_shootingAgent.IsDefender && SoccerCore.ShowShootZone;

                        if (!fromRewind)
                        {
                            SSCamera.Instance.CorrectYaw();
                        }

                        ShootZone.Init(this.transform, actionPoint, showShootZone, m_allowPass, MaxLowPassDistance, MinShootZoneDistance, MaxShootZoneDistance, ShootZoneAngle);
                        ShootZone.transform.Rotate(0, SSCamera.Instance.CorrectedYaw * 0.5f, 0);
                    }
                }
            }
            else
            {
                // Without passing, the zone is built from the distance to the goal center. Max
                // distance is max(1.5·goalDist, 30): 15 m gives 30 and 25 m gives 37.5. The remap
                // input and its upper bound coincide for any distance between 0.5 and 30. The
                // angle remap clamps the distance to 0.5–10 over a 1–10 range mapped to 2.0–0.66.
                // The minimum pass distance is passed as 0.
                float goalDist = Vector3.Distance(transform.position, AIManager.Instance.GoalCenterReference.transform.position);
                m_minShootZoneDistance = goalDist * RMath.Remap(Mathf.Max(goalDist, 0.5f), 0.5f, Mathf.Min(goalDist, 30), 0.33f, 0.66f);
                m_maxShootZoneDistance = Mathf.Max(goalDist * 1.5f, 30);
                float shootZoneAngle = ShootZoneAngle * RMath.Remap(Mathf.Clamp(goalDist, 0.5f, 10), 1.0f, 10.0f, 2.0f, 0.66f);
                bool showShootZone = !m_shootingAgent.IsDefender && !SoccerCore.IsTutorialMatch;
                ShootZone.Init(this.transform, actionPoint, showShootZone, m_allowPass, 0.0f, m_minShootZoneDistance, m_maxShootZoneDistance, shootZoneAngle);
            }
        }

        void CheckGoalShoot(Vector3 pos)
        {
            // Only raises the classification and never clears it; InitBallLaunch's Reset sets it
            // to NONE beforehand. Collider bounds are world-space axis-aligned boxes, and
            // top-corner volumes are checked first, so they take precedence.
            foreach (Collider specialArea in topCornerShoots)
            {
                var b = specialArea.bounds;
                if (b.Contains(pos))
                {
                    m_goalShoot = GoalShootType.TOP_CORNER_SHOT;
                    break;
                }
            }

            if (m_goalShoot != GoalShootType.TOP_CORNER_SHOT)
            {
                foreach (Collider specialArea in specialShoots)
                {
                    if (specialArea.bounds.Contains(pos))
                    {
                        m_goalShoot = GoalShootType.ACCURATE_SHOT;
                        break;
                    }
                }
            }
        }

        public void InitBallLaunch(Agent agent, Quaternion? rotation = null, bool development = false)
        {
            // Order matters: Reset clears the previous flight, the shooting agent is recorded, and
            // the position is set before ConfigureShootZone reads both. BallReadyToLaunch is sent
            // last. A null agent is only logged, so ConfigureShootZone then works with the
            // previously stored agent.
            ReplayMNG.Instance.Playing = false;

            Debugger.Log("BALL", "InitBallLaunch...");

            Reset();
            Ball.ResetTrail();
            BallSwipe.Reset();
            Ball.MovementMode = BallMovementMode.Init;
            this.BallCurves.Init();
            ResetBallAnimator();
            bool isDefender = false;

            Vector3 ballPos = Vector3.zero;
            Quaternion ballRotation = Quaternion.identity;

            if (agent != null)
            {
                Debugger.Log("BALL", "...Agent->" + agent.name);
                agent.EnableInteractionPlane(false);
                m_shootingAgent = agent;

                transform.rotation = agent.transform.rotation;
                isDefender = m_shootingAgent.AgentType == AgentType.Defensa;

                if (!isDefender)
                {
                    SSCamera.Instance.InteractionMode(agent.transform);
                }

                AIManager.Instance.AgentWithBall = agent;
            }
            else
            {
                Debug.LogError("InitBallLaunch with null agent");
            }

            // An explicit rotation overrides the agent's facing, but the rewind branch below can
            // override it again.
            if (rotation.HasValue)
            {
                Quaternion q = rotation.Value;
                transform.rotation = q;
                ballRotation = q;
            }

            bool fromRewinding = false;

            // After a rewind the ball, controller and target all jump to the saved position. They
            // face the action point's look target, or the saved rotation when there is no action
            // point.
            if (m_afterRewind)
            {
                fromRewinding = true;
                Debugger.Log("BALL", "...from rewind");
                m_afterRewind = false;

                ballPos = BallSavedPosition;
                transform.position = ballPos;
                this.BallTarget.transform.position = ballPos;
                Ball.transform.position = ballPos;

                if (agent)
                {
                    if (agent.CurrentActionPoint)
                    {
                        Quaternion q = Quaternion.LookRotation(agent.CurrentActionPoint.PlayerLookAt.position - ballPos);
                        transform.rotation = q;
                        ballRotation = q;
                        agent.CurrentActionPoint.ApplyConfig();
                    }
                    else
                    {
                        Quaternion q = BallControllerSavedRotation;
                        transform.rotation = q;
                        ballRotation = q;
                    }

                }

            }
            else
            {
                // A normal launch starts from wherever the rigidbody currently is.
                ballPos = Ball.BallRigidbody.position;
                transform.position = ballPos;
                this.BallTarget.transform.position = ballPos;
            }

            // fromRewinding stops ConfigureShootZone from correcting the camera yaw a second time.
            ConfigureShootZone(fromRewinding);
            AIManager.Instance.UpdateInteractionPlanes();
            AIManager.Instance.ClearChosenOne();

            m_ballMovementLerp = 1.0f;

            SCEvents.Notify(SCEvents.SCEventTypes.BallReadyToLaunch);
        }

        /// <summary>
        /// Turns a finished swipe into a flight. In order, it picks skill scalars, classifies low
        /// shots and passes and clamps pass length, applies crossing-pass and forced-target
        /// changes, handles bad shots, builds the curve, estimates the final position, sets up
        /// camera and goalkeeper, and starts recording and path mode. It then notifies listeners.
        /// It needs a prior launch setup that stored m_shootingAgent.
        /// </summary>
        public void OnTouchSwipeFinished(Vector3 TargetPos, SwipeMode swipeMode = SwipeMode.Default, bool calculateEffect = true, float effectDirection = 0.0f, float maxEffectDistance = 0.0f)
        {
            m_allowPass = true;

            if (!m_swipeEnabled) return;

            if (m_shootingAgent == null)
            {
                Telvano.Debugging.Debugger.LogWarning("BALL", "OnTouchSwipeFinished m_shootingAgent es nulo!");
                return;
            }

            m_shootingAgentStats = m_shootingAgent.GetComponent<AgentStats>();

            if (m_shootingAgent.AgentType != AgentType.Defensa && !SequenceMNG.Instance.Autoplay)
            {
                // Skill scalars are recomputed only for non-defenders outside autoplay. Otherwise
                // the values from the previous launch stay in effect.
                SkillPower_SpeedScalar = ApplyPlayerShootSkill(m_shootingAgentStats.Shoot);
                SkillTechnique_EffectScalar = ApplyPlayerEffectSkill(m_shootingAgentStats.Effect);
            }

            ActionPoint actionPoint = (m_shootingAgent.CurrentActionPoint != null) ? m_shootingAgent.CurrentActionPoint : m_shootingAgent.CurrentInterceptionKickData?.ActionPoint;
            if (actionPoint == null)
            {
                Telvano.Debugging.Debugger.LogWarning("BALL", "OnTouchSwipeFinished agente sin action point!");
            }

            Telvano.Debugging.Debugger.Log("BALL", "OnTouchSwipeFinished Creating curve " + swipeMode);
            m_lowShoot = false;
            m_ignorePathEndSetup = false;
            float shootDistance;

            bool badShoot = false;

            m_shootingAgent.EnableInteractionPlane(true);
            m_shootingAgent.SetAgentWithoutBall();

            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MAX_TIME;
            Ball.BallTrailRenderer.enabled = true;

            if (SwipeModeOverride != null)
            {
                swipeMode = (SwipeMode)SwipeModeOverride;
            }

            SwipeMode = swipeMode;

            // The controller transform was placed on the ball during launch setup, so it is the
            // flight origin. posAux keeps the raw swipe vector before any clamping.
            PathStartPoint = transform.position;
            var posAux = TargetPos - PathStartPoint;

            shootDistance = posAux.magnitude;
            ShootDistance = shootDistance;

            //Ball curve
            if (m_shootingAgent.CurrentAgentShootMode == Agent.AgentShootMode.DEFAULT)
            {
                // Low-shot and pass-length rules apply only in the DEFAULT shoot mode. Other modes
                // keep the raw target.
                if (swipeMode == Telvano.SS.Ball.SwipeMode.Shoot)
                {
                    // A shot becomes low when the target is both low enough and close enough.
                    // Start and target are then flattened to the same 0.225 height.
                    if ((TargetPos.y <= SCPublicParams.Instance.LOW_SHOOT_HEIGHT) && (shootDistance <= m_maxLowShootDistance))
                    {
                        PathStartPoint.y = TargetPos.y = BallPositionOffset.y + 0.1f;
                        m_lowShoot = true;
                    }

                    // An action point that forbids shooting turns a shot into a bad shot, handled
                    // further down.
                    if (actionPoint && !actionPoint.AllowShoot)
                    {
                        badShoot = true;
                    }
                }
                else if (swipeMode == Telvano.SS.Ball.SwipeMode.Pass)
                {
                    float maxPassDistance = 1.0f;

                    // Comprobar si es un lowPass o no
                    if ((shootDistance <= m_maxLowPassDistance))
                    {
                        TargetPos.y = BallPositionOffset.y + 0.1f;
                        m_lowShoot = true;

                        maxPassDistance = 0.6f; // 0.6f es el valor que utiliza al definir el cono
                    }

                    // Comprobacion de la distancia del pase
                    if (shootDistance > SCPublicParams.Instance.MAX_PASS_DISTANCE * maxPassDistance)
                    {
                        Vector3 pos = transform.position;
                        Vector3 p = (TargetPos - transform.position);
                        TargetPos = pos + p.normalized * SCPublicParams.Instance.MAX_PASS_DISTANCE * maxPassDistance;
                        TargetPos.y = 0;
                        swipeMode = SwipeMode.Default;
                    }
                }
                else if (swipeMode == SwipeMode.Default)
                {
                    float maxPassDistance = 1.0f;
                    // Comprobar si es un lowPass o no
                    if (shootDistance <= m_maxLowPassDistance)
                    {
                        m_lowShoot = true;

                        maxPassDistance = 0.6f; // 0.6f es el valor que utiliza al definir el cono
                    }

                    // Comprobacion de la distancia del pase
                    if (shootDistance > SCPublicParams.Instance.MAX_PASS_DISTANCE * maxPassDistance)
                    {
                        Vector3 pos = transform.position;
                        Vector3 p = (TargetPos - transform.position);
                        TargetPos = pos + p.normalized * (SCPublicParams.Instance.MAX_PASS_DISTANCE * maxPassDistance);
                        TargetPos.y = 0;
                        swipeMode = SwipeMode.Default;
                    }
                }
            }

            //Send shoot
            switch (actionPoint ? actionPoint.ShootType : ActionPoint.ShotType.DEFAULT)
            {
                // Crossing passes stretch a Default target by 1.425 from the start, up to 35 m: 20
                // m becomes 28.5 m, and 30 m would become 42.75 but is capped at 35. Targets below
                // ground are lifted to 0.
                case ActionPoint.ShotType.CROSSING_PASS:
                    {
                        if (swipeMode == SwipeMode.Default)
                        {
                            TargetPos = PathStartPoint + posAux.normalized * Mathf.Min(shootDistance * 1.425f, 35f);
                        }
                        //Comprobar si el pase cruzado es demasiado alto
                        if (TargetPos.y < 0)
                        {
                            TargetPos.y = 0;
                        }

                        break;
                    }
            }

            // A forced target wins over every adjustment above, but the low-shot flag chosen from
            // the swipe is kept.
            if (ForceSwipeTarget != null)
            {
                TargetPos = ForceSwipeTarget.Value;
            }


            bool freeKick = false;

            if (SequenceMNG.Instance.SequenceType == SequenceType.FreeKick)
            {
                freeKick = true;
            }

            if (badShoot || SequenceMNG.Instance.SequenceDifficultyMode == SoccerCore.SCSequenceDifficulty.IMPOSSIBLE)
            {
                // In the shoot-skill path this scales the freshly computed value. When that path
                // was skipped, it scales the value left from the previous launch.
                SkillPower_SpeedScalar *= 1.2f;
            }
            //Chanced bad shoot
            if (badShoot)
            {
                // Bad shots from in front of z = -5 are sent to the goalkeeper's nearest bad-shot
                // point (2D distance), lifted by -0.1 to 0.5 and pushed outward on the side named
                // in the point. Bad shots from further back go 0.85 × MAX_PASS_DISTANCE along the
                // swipe direction.
                if (PathStartPoint.z > -5)
                {
                    //Send shoot at a bad place
                    Transform badPoint = RMath.GetClosestTo2D(TargetPos, AIManager.Instance.EnemyGoalkeeper.BadShoots.ToArray());

                    TargetPos = badPoint.position;
                    TargetPos.y += Random.Range(-0.1f, 0.5f);

                    if (badPoint.name.Contains("Left")) TargetPos.x += Random.Range(-0.33f, 0.1f);
                    if (badPoint.name.Contains("Right")) TargetPos.x += Random.Range(-0.1f, 0.33f);
                }
                else
                {
                    //Desplazar el disparo para hacerlo malo - es una chilena loca
                    TargetPos = transform.position + (TargetPos - transform.position).normalized * (SCPublicParams.Instance.MAX_PASS_DISTANCE * 0.85f);
                }

                // Effect is cleared and calculateEffect turned off, so the explicit-effect branch
                // below is used; that branch reloads the action point's autoplay effect when one
                // exists.
                effectDirection = 0.0f;
                maxEffectDistance = 0.0f;
                calculateEffect = false;
            }

            RMath.RoundVector3(ref TargetPos, 1);
            // The rounded target becomes both PathEndPoint and the first bounce, so the stored end
            // and the curve end share one value.
            m_firstBouncePosition = PathEndPoint = TargetPos;


            // Evitar que la altura del bote en pases sea excesiva
            var heightRate = transform.position.y;
            if (heightRate > 0.33f) m_lowShoot = false;

            if (calculateEffect)
            {
                if (ForceSwipeTarget == null)
                {
                    // Swipes without a forced target let BallCurves derive the effect. Forced
                    // targets and bad shots use explicit effect values instead.
                    m_ballCurve = this.BallCurves.CreateCurve(PathStartPoint, TargetPos, swipeMode, m_shootingAgent, m_lowShoot, freeKick);
                }
                else
                {
                    // Define direction and maxDistance to get same result as the curve from ball swipe.
                    if (actionPoint)
                    {
                        effectDirection = actionPoint.AutoPlayEffectDirection;
                        maxEffectDistance = actionPoint.AutoPlayEffectMaxDist;
                    }

                    m_ballCurve = this.BallCurves.CreateCurveWithEffectAndMaxEffectDistance(PathStartPoint, TargetPos, swipeMode, m_shootingAgent, m_lowShoot, freeKick, effectDirection, maxEffectDistance);
                }

            }
            else
            {
                if (actionPoint)
                {
                    effectDirection = actionPoint.AutoPlayEffectDirection;
                    maxEffectDistance = actionPoint.AutoPlayEffectMaxDist;
                }
                m_ballCurve = this.BallCurves.CreateCurveWithEffectAndMaxEffectDistance(PathStartPoint, TargetPos, swipeMode, m_shootingAgent, m_lowShoot, freeKick, effectDirection, maxEffectDistance);
            }


            PathTargetPoint = TargetPos;
            Debugger.Log("BALL", "PathStartPoint: " + PathStartPoint + " TargetPos: " + TargetPos + " swipeMode:" + swipeMode + " m_shootingAgent: " + m_shootingAgent + " m_lowShoot: " + m_lowShoot + " freekick: " + freeKick);


            m_useShootCamera = false;
            // Only good shots get the shoot camera and a goal-shot classification. CheckGoalShoot
            // must run before the goalkeeper setup below, which receives m_goalShoot.
            if (swipeMode == SwipeMode.Shoot && !badShoot)
            {
                m_useShootCamera = true;
                CheckGoalShoot(TargetPos);
            }

            // The final position uses the original swipe vector, not the clamped target. A pass
            // pulled back from 40 m therefore still rolls as if it were 40 m long.
            CalculateFinalPos(posAux);
            StartCoroutine(FollowCameraConfigureNormal(badShoot));
            AIManager.Instance.EnemyGoalkeeper.ConfigureDifficulty(SequenceMNG.Instance.SequenceDifficultyMode, actionPoint, SoccerCore.CurrentSequenceConfig.EnemyTeamPower, m_shootingAgentStats.Shoot, m_goalShoot);

            // Recording and normal time start before StartPathMode, so the replay includes the
            // whole flight.
            ReplayMNG.Instance.StartRecordingAll();
            TimeScaleHelper.Instance.TimeOn();

            StartPathMode(false);

            if (SaveTouchSwipeParams)
            {
                // Stores the effect values BallCurves actually used, not the method arguments, so
                // a replay rebuilds the same curve.
                SavedTouchSwipeParams = new TouchSwipeParams(TargetPos, PathStartPoint, swipeMode, BallCurves.EffectDirection, BallCurves.MaxEffectDistance);
            }


            SCEvents.Notify(SCEvents.SCEventTypes.BallLaunched);
            if (SoccerCore.IsTraining) SCEvents.Notify(SCEvents.SCEventTypes.TrainingBallLaunch);

            if (OnBallLaunchedCallback != null)
            {
                OnBallLaunchedCallback(swipeMode);
            }


            AIManager.Instance.LastAgentWithBall.GetComponent<AgentIK>().DisableShootIK();
            BallSwipe.ShootEnabled = false;

            m_playerSequenceInteractions += 1;
        }

        /// <summary>
        /// Replays a launch from explicit inputs. Compared with OnTouchSwipeFinished, its distances
        /// are measured from the controller's current position, a low pass also needs target height
        /// ≤ LOW_PASS_HEIGHT, and an over-long pass only changes its mode without moving the
        /// target. Bad shots, crossing passes, forced targets, the shoot camera, goal
        /// classification, goalkeeper setup and the interaction counter are all left out, and the
        /// skill scalars are always applied.
        /// </summary>
        public void OnTouchSwipeFinishedSimulated(Vector3 TargetPos, Vector3 pathStartPoint, SwipeMode swipeMode, float effectDirection, float maxEffectDistance)
        {
            Debugger.Log("BACKENDMNG", "OnTouchSwipeFinishedSimulated(" + TargetPos + "," + pathStartPoint + "," + swipeMode + "," + effectDirection + "," + maxEffectDistance + ")");

            m_ignorePathEndSetup = false;

            AIManager.Instance.ClearChosenOne();
            m_shootingAgent.EnableInteractionPlane(true);
            m_shootingAgent.SetAgentWithoutBall();


            Debugger.Log("BALL", "OnTouchSwipeFinished Creating curve " + swipeMode);

            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MAX_TIME;
            Ball.BallTrailRenderer.enabled = true;

            if (SwipeModeOverride != null)
            {
                swipeMode = (SwipeMode)SwipeModeOverride;
            }

            SwipeMode = swipeMode;
            m_lowShoot = false;

            PathStartPoint = pathStartPoint;
            var posAux = TargetPos - PathStartPoint;

            var shootDistance = posAux.magnitude;
            ShootDistance = shootDistance;

            var targetDist = Vector3.Distance(transform.position, TargetPos);

            //Ball curve
            if (m_shootingAgent.CurrentAgentShootMode == Agent.AgentShootMode.DEFAULT)
            {
                if (swipeMode == Telvano.SS.Ball.SwipeMode.Shoot)
                {
                    if ((TargetPos.y <= SCPublicParams.Instance.LOW_SHOOT_HEIGHT) && (targetDist <= m_maxLowShootDistance))
                    {
                        m_lowShoot = true;
                    }
                }
                else if (swipeMode == Telvano.SS.Ball.SwipeMode.Pass)
                {
                    float maxPassDistance = 1.0f;

                    // Comprobar si es un lowPass o no
                    if (TargetPos.y <= SCPublicParams.Instance.LOW_PASS_HEIGHT && (targetDist <= m_maxLowPassDistance))
                    {
                        m_lowShoot = true;

                        maxPassDistance = 0.6f; // 0.6f es el valor que utiliza al definir el cono
                    }

                    // Comprobacion de la distancia del pase
                    if (targetDist > SCPublicParams.Instance.MAX_PASS_DISTANCE * maxPassDistance)
                    {
                        // The target is not clamped here: both branches leave swipeMode as Default
                        // without changing where the ball goes.
                        swipeMode = SwipeMode.Default;
                    }
                }
                else if (swipeMode == SwipeMode.Default)
                {
                    float maxPassDistance = 1.0f;
                    // Comprobar si es un lowPass o no
                    if (targetDist < m_maxLowPassDistance)
                    {
                        m_lowShoot = true;

                        maxPassDistance = 0.6f; // 0.6f es el valor que utiliza al definir el cono
                    }

                    // Comprobacion de la distancia del pase
                    if (targetDist > SCPublicParams.Instance.MAX_PASS_DISTANCE * maxPassDistance)
                    {
                        swipeMode = SwipeMode.Default;
                    }
                }
            }


            bool freeKick = false;

            if (SequenceMNG.Instance.SequenceType == SCTypes.SequenceType.FreeKick)
            {
                freeKick = true;
            }


            AgentStats shootingAgentStats = m_shootingAgent.GetComponent<AgentStats>();

            SkillPower_SpeedScalar = ApplyPlayerShootSkill(shootingAgentStats.Shoot);

            SkillTechnique_EffectScalar = ApplyPlayerEffectSkill(shootingAgentStats.Effect);


            RMath.RoundVector3(ref TargetPos, 1);
            PathEndPoint = TargetPos;
            m_firstBouncePosition = TargetPos;


            // The curve always uses the given effect values, so a replay with the saved BallCurves
            // values reproduces the recorded curve.
            m_ballCurve = this.BallCurves.CreateCurveWithEffectAndMaxEffectDistance(PathStartPoint, TargetPos, swipeMode, m_shootingAgent, m_lowShoot, freeKick, effectDirection, maxEffectDistance);

            Debugger.Log("BALL", "PathStartPoint: " + PathStartPoint + " TargetPos: " + TargetPos + " swipeMode:" + swipeMode + " m_shootingAgent: " + m_shootingAgent + " m_lowShoot: " + m_lowShoot + " freekick: " + freeKick);

            CalculateFinalPos(posAux);
            StartCoroutine(FollowCameraConfigureNormal(false));

            ReplayMNG.Instance.StartRecordingAll();
            TimeScaleHelper.Instance.TimeOn();

            StartPathMode(false);

            if (OnBallLaunchedCallback != null)
            {
                OnBallLaunchedCallback(swipeMode);
            }

            SCEvents.Notify(SCEvents.SCEventTypes.BallLaunched);

            AIManager.Instance.LastAgentWithBall.GetComponent<AgentIK>().DisableShootIK();
        }

        public void SetBall(Transform t)
        {
            // Places the ball at t as a free ball. Start and end collapse to the same point (so
            // path sampling returns nothing), agent-with-ball references are cleared, and the
            // start agent's last action point is dropped. The collider stays off while things move
            // and is turned back on in setBall.
            Ball.StopAllCoroutines();
            Ball.BallCollider.enabled = false;
            Reset();
            StopAllCoroutines();
            Ball.BallRigidbody.velocity = Ball.BallRigidbody.angularVelocity = Vector3.zero;

            Ball.transform.position = transform.position = PathStartPoint = PathEndPoint = t.position;
            Ball.transform.rotation = transform.rotation = t.rotation;

            if (m_ballCurve)
            {
                m_ballCurve.Reset();
            }

            BallTarget.transform.position = transform.position = Ball.BallRigidbody.position;
            Ball.ResetTrail();
            this.BallCurves.Init();
            m_ballMovementLerp = 1.0f;

            AIManager.Instance.LastAgentWithBall = AIManager.Instance.AgentWithBall = null;
            var agent = SequenceMNG.Instance.StartAgent.GetComponent<Agent>();
            agent.LastExecutedActionPoint = null;
            setBall();
        }

        private void setBall()
        {
            // The ball is put in Free mode before CheckChasingAgents runs, and its collider is
            // enabled afterwards.
            Ball.MovementMode = BallMovementMode.Free;
            AIManager.Instance.CheckChasingAgents();
            Ball.BallCollider.enabled = true;
        }

        public void InitBallLaunch_NoTimeFreeze(Agent agent, Quaternion? rotation = null)
        {
            // Prepares a launch without freezing time. Unless the action point is a special shoot,
            // the ball is moved to the agent position minus SHOOT_01_OFFSET with lerp 0.33 and
            // setup finishes 0.33 s later. A special shoot keeps the ball where it is and finishes
            // on the next invoke. The shooting agent is stored before
            // FinishInitBallLaunch_NoTimeFreeze runs, because that method reads it.
            BallCurves.Init();
            Reset();
            transform.rotation = agent.transform.rotation;

            SSCamera.Instance.InteractionMode(agent.transform);

            if (rotation.HasValue)
            {
                transform.rotation = rotation.Value;
            }

            Ball.ResetTrail();


            Vector3 ballPos = Vector3.zero;
            Quaternion ballRotation = Quaternion.identity;
            float delay = 0.0f;

            if (agent.CurrentActionPoint == null || !agent.CurrentActionPoint.IsSpecialShoot)
            {
                Vector3 shootOffset = SCValues.SHOOT_01_OFFSET;
                shootOffset *= -1;
                ballPos = agent.transform.position + shootOffset;
                delay = 0.33f;
            }
            else
            {
                ballPos = Ball.BallRigidbody.position;
                transform.position = ballPos;
                this.BallTarget.transform.position = ballPos;
            }

            // The same delay value is passed as the movement lerp and as the invoke delay.
            SetBallPosition(ballPos, delay);
            this.Invoke("FinishInitBallLaunch_NoTimeFreeze", delay);

            bool isDefender = false;
            if (agent)
            {
                m_shootingAgent = agent;
                isDefender = agent.IsDefender;
                if (agent.CurrentActionPoint)
                {
                    Quaternion q = Quaternion.LookRotation(agent.CurrentActionPoint.PlayerLookAt.position - ballPos);
                    transform.rotation = q;
                    ballRotation = q;

                }
                else
                {
                    Quaternion q = BallControllerSavedRotation;
                    transform.rotation = q;
                    ballRotation = q;
                }
            }
        }

        void FinishInitBallLaunch_NoTimeFreeze()
        {
            // Ends the animation hold (the ball becomes Free and still), configures the shoot zone
            // for the agent stored above, re-arms swiping and returns the ball to Init before
            // announcing readiness.
            StopAnimationMode();
            ConfigureShootZone();
            this.BallCurves.Init();
            BallSwipe.InitSwipe(true);
            m_ballMovementLerp = 1.0f;
            Ball.MovementMode = BallMovementMode.Init;
            SCEvents.Notify(SCEvents.SCEventTypes.BallReadyToLaunch);
        }

        /// <summary>
        /// Swipe finish for play without a time freeze. It classifies the flight, builds the curve,
        /// starts the agent's kick animation and launches the ball after a real-time delay, while
        /// the camera follows the character rather than the ball. The target is not rounded here,
        /// and the final position uses the vector to the clamped PathEndPoint.
        /// </summary>
        public void OnTouchSwipeFinished_NoTimeFreeze(Vector3 TargetPos, SwipeMode swipeMode = SwipeMode.Default)
        {
            Ball.MovementMode = BallMovementMode.Init;
            m_ignorePathEndSetup = false;
            Debugger.Log("BALL", "SHOOT!!!!! " + swipeMode);

            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MAX_TIME;
            Ball.BallTrailRenderer.enabled = true;

            if (SwipeModeOverride != null)
            {
                swipeMode = (SwipeMode)SwipeModeOverride;
            }

            SwipeMode = swipeMode;
            m_lowShoot = false;

            PathStartPoint = transform.position;
            var targetDist = Vector3.Distance(transform.position, TargetPos);

            //Ball curve
            if (swipeMode == SwipeMode.Shoot)
            {
                if ((TargetPos.y <= SCPublicParams.Instance.LOW_SHOOT_HEIGHT) && (targetDist <= m_maxLowShootDistance))
                {
                    PathStartPoint.y = TargetPos.y = BallPositionOffset.y + 0.1f;
                    m_lowShoot = true;
                }
            }
            else if (swipeMode == SwipeMode.Pass)
            {
                if ((TargetPos.y <= SCPublicParams.Instance.LOW_PASS_HEIGHT) && (targetDist <= m_maxLowPassDistance))
                {
                    PathStartPoint.y = TargetPos.y = BallPositionOffset.y + 0.1f;
                    m_lowShoot = true;
                }

                var passDistance = Vector3.Distance(transform.position, TargetPos);
                // Comprobacion de la distancia del pase
                if (passDistance > SCPublicParams.Instance.MAX_PASS_DISTANCE)
                {
                    Vector3 pos = transform.position;
                    Vector3 p = (TargetPos - transform.position);
                    TargetPos = pos + p.normalized * SCPublicParams.Instance.MAX_PASS_DISTANCE;
                    TargetPos.y = 0;
                    swipeMode = SwipeMode.Default;
                }
            }
            else if (swipeMode == SwipeMode.Default)
            {

                if (targetDist < m_maxLowPassDistance)
                {
                    m_lowShoot = true;
                }
            }


            bool freeKick = false;

            if (SequenceMNG.Instance.SequenceType == SCTypes.SequenceType.FreeKick)
            {
                freeKick = true;
            }

            m_firstBouncePosition = PathEndPoint = TargetPos;

            //Set the ball's target
            m_ballCurve = this.BallCurves.CreateCurve(PathStartPoint, TargetPos, swipeMode, m_shootingAgent, m_lowShoot, freeKick);
            Vector3 posAux = PathEndPoint - PathStartPoint;
            float shootDistance = posAux.magnitude;
            ShootDistance = shootDistance;
            CalculateFinalPos(posAux);
            if (m_shootingAgent.CurrentActionPoint) m_shootingAgent.CurrentActionPoint.NotifyDesmarkingAgents();
            m_shootingAgent.EnableIK(false);

            // Training special shots start the special kick animation and launch after
            // TRAINING_SPECIAL_EVENT_TIME. Every other launch plays the normal kick and leaves
            // after 0.33 s.
            if (m_shootingAgent.CurrentActionPoint && m_shootingAgent.CurrentActionPoint.ShootType == ActionPoint.ShotType.TRAINING_SPECIAL)
            {
                StartCoroutine(m_shootingAgent.SpecialShoot(0.0f));
                LaunchBall(SCValues.TRAINING_SPECIAL_EVENT_TIME);
            }
            else
            {
                m_shootingAgent.Shoot();

                LaunchBall(0.33f);
            }
            SCEvents.Notify(SCEvents.SCEventTypes.TrainingBallLaunch);

            BallSwipe.ShootEnabled = false;
            SSCamera.Instance.FollowCharacterMode(m_shootingAgent.transform, false, 0.0f, false);

            m_playerSequenceInteractions += 1;
        }

        public Vector3 ApplyPlayerPrecisionSkill(float precision, Vector3 pathStart, Vector3 pathEnd, SwipeMode swipeMode)
        {
            // Scatters the target by a random offset. The base radius comes from precision (passed
            // as 0.75 at precision 0 down to 0 at precision 1), plus a distance term remapped over
            // 20–40 m: 0–1 for passes and 0–0.5 for shots. Passes fold the sample's height into z
            // and stay on the ground plane. Shots fold z into height, so the error lies in the
            // world x/y plane.
            float dist = Vector3.Distance(pathStart, pathEnd);
            float precisionRate = RMath.Remap(precision, 0.0f, 1.0f, 0.75f, 0.0f);
            float distanceFactor = RMath.Remap(Mathf.Max(dist, 20), 20, 40, 0.0f, 1.0f);
            float distanceFactorForShoot = RMath.Remap(Mathf.Max(dist, 20), 20, 40, 0.0f, 0.5f);

            Vector3 randomSphere = Random.insideUnitSphere;

            if (swipeMode == SwipeMode.Default || swipeMode == SwipeMode.Pass)
            {
                randomSphere.z = randomSphere.y + randomSphere.z;
                randomSphere.y = 0;
                precisionRate += distanceFactor;
            }
            else
            {
                randomSphere.y = randomSphere.y + randomSphere.z;
                randomSphere.z = 0;

                precisionRate += distanceFactorForShoot;
            }

            //Sample a random sphere
            //Always project to the XZ plane [if we are passing]
            randomSphere *= precisionRate;
            return pathEnd + randomSphere;
        }

        public float ApplyPlayerShootSkill(float shootPower)
        {
            float ballSpeedScalar = 1.0f;

            // Maps the shoot stat from 0–1 onto the POWER_BALL_SPEED_MIN to POWER_BALL_SPEED_MAX
            // range.
            ballSpeedScalar = RMath.Remap(shootPower, 0.0f, 1.0f, SCPublicParams.Instance.POWER_BALL_SPEED_MIN, SCPublicParams.Instance.POWER_BALL_SPEED_MAX);

            return ballSpeedScalar;
        }

        public float ApplyPlayerEffectSkill(float effect)
        {
            float effectMagnitude = 1.0f;

            // Maps the effect stat from 0–1 onto 0.8–2.5.
            effectMagnitude = RMath.Remap(effect, 0.0f, 1.0f, 0.8f, 2.5f);


            return effectMagnitude;
        }

        public IEnumerator FollowCameraConfigureNormal(bool badShoot = false)
        {
            // Waiting until the end of the frame means the camera mode is chosen after the launch
            // has set m_goalShoot and m_useShootCamera.
            yield return new WaitForEndOfFrame();
            bool isSpecialShoot = m_goalShoot != GoalShootType.NONE;
            SSCamera.Instance.FollowBallMode(m_useShootCamera, isSpecialShoot, badShoot);
        }
        public IEnumerator FollowCameraConfigureNoTimeFreeze()
        {
            yield return new WaitForEndOfFrame();
            SSCamera.Instance.FollowBallMode(false, false, true);
        }

        public void OnTouchSwipeCancelled(bool showFeedback = false)
        {
            // A cancel without feedback marks the swipe as cancelled. Wait, when started as a
            // coroutine, clears the flag again.
            WasLastSwipeCancelled = !showFeedback;
            Debugger.Log("BALL", "Swipe Cancelled");
            BallSwipe.Reset();
        }

        public IEnumerator Wait()
        {
            yield return new WaitForSecondsRealtime(0.25f);
            WasLastSwipeCancelled = false;
        }

        /// <summary>
        /// Lighter launch setup for autoplay. Unlike InitBallLaunch, it does not reset BallSwipe,
        /// move the ball, configure the shoot zone or update interaction planes, and a null agent
        /// is skipped without a log.
        /// </summary>
        public void AutoplayInitBallLaunch(Agent agent, Quaternion? rotation = null, bool development = false)
        {
            ReplayMNG.Instance.Playing = false;
            Debugger.Log("BALL", "AutoplayInitBallLaunch...");
            ResetBallAnimator();
            Reset();
            Ball.ResetTrail();
            Ball.MovementMode = BallMovementMode.Init;
            this.BallCurves.Init();

            bool isDefender = false;

            Vector3 ballPos = Vector3.zero;
            Quaternion ballRotation = Quaternion.identity;

            if (agent != null)
            {
                Debugger.Log("BALL", "...Agent->" + agent.name);
                agent.EnableInteractionPlane(false);
                m_shootingAgent = agent;

                transform.rotation = agent.transform.rotation;
                isDefender = m_shootingAgent.AgentType == AgentType.Defensa;

                if (!isDefender)
                {
                    SSCamera.Instance.InteractionMode(agent.transform);
                }

                AIManager.Instance.AgentWithBall = agent;
            }

            if (rotation.HasValue)
            {
                Quaternion q = rotation.Value;
                transform.rotation = q;
                ballRotation = q;
            }

            AIManager.Instance.ClearChosenOne();

            m_ballMovementLerp = 1.0f;

            SCEvents.Notify(SCEvents.SCEventTypes.BallReadyToLaunch);

        }

        public void LaunchBall(float delay)
        {
            // The wait uses real time, so it runs at the same pace whatever the time scale.
            StartCoroutine(DelayedLaunchBall(delay));
        }

        IEnumerator DelayedLaunchBall(float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            LaunchBall();
            yield return new WaitForSecondsRealtime(delay);
        }

        /// <summary>
        /// Starts the flight on the curve already built and reports the current SwipeMode. It needs
        /// m_shootingAgent to be set.
        /// </summary>
        public void LaunchBall()
        {
            StartPathMode(false);
            if (m_shootingAgent.CurrentActionPoint) m_shootingAgent.CurrentActionPoint.NotifyDesmarkingAgents();
            if (OnBallLaunchedCallback != null)
            {
                OnBallLaunchedCallback(SwipeMode);
            }

            SCEvents.Notify(SCEvents.SCEventTypes.BallLaunched);

        }

        /// <summary>
        /// Launch from code (AI or button). The curve is built without an agent. When the shooting
        /// agent has an action point, it uses that point's autoplay effect and free-kick type and
        /// applies the agent's shoot skill, ×1.2 in a goalkeeper minigame; otherwise it falls back
        /// to a plain curve. BallSwipe.Mode, which OnPathFinished reads, follows the action point's
        /// AllowShoot rather than the swipeMode argument.
        /// </summary>
        public void LaunchBall(Vector3 targetPos, SwipeMode swipeMode = SwipeMode.Default, bool low = false, bool isDefender = false, bool switchontime = false, bool fromButton = false)
        {
            AIManager.Instance.ClearChosenOne();
            RMath.RoundVector3(ref targetPos, 1);
            m_ballCurve = null;

            m_lowShoot = low;

            SkillPower_SpeedScalar = 1.0f;

            if (m_shootingAgent != null)
            {
                if (m_shootingAgent.CurrentActionPoint)
                {
                    BallSwipe.Mode = (m_shootingAgent.CurrentActionPoint.AllowShoot) ? SwipeMode.Shoot : SwipeMode.Default;
                    var actionPoint = m_shootingAgent.CurrentActionPoint;
                    m_ballCurve = this.BallCurves.CreateCurveWithEffectAndMaxEffectDistance(Ball.transform.position, targetPos, swipeMode, null, low, actionPoint.ShootType == ActionPoint.ShotType.FREEKICK, actionPoint.AutoPlayEffectDirection, actionPoint.AutoPlayEffectMaxDist);
                    AgentStats shootingAgentStats = m_shootingAgent.GetComponent<AgentStats>();
                    SkillPower_SpeedScalar = ApplyPlayerShootSkill(shootingAgentStats.Shoot);

                    MinigameController newMinigController = m_shootingAgent.CurrentActionPoint.GetComponent<MinigameController>();
                    if (newMinigController != null)
                    {
                        if (newMinigController.Minigame == MinigameController.MinigameType.Goalkeeper)
                        {
                            SkillPower_SpeedScalar *= 1.2f;
                        }
                    }
                }
            }
            if (m_ballCurve == null)
            {
                m_ballCurve = this.BallCurves.CreateCurve(Ball.transform.position, targetPos, swipeMode, null, low, false);
            }

            // The controller jumps to the ball first, so the start point and posAux are measured
            // from the ball's actual position.
            Instance.transform.position = Ball.transform.position;
            PathStartPoint = CurrentBallPosition();
            PathTargetPoint = targetPos;
            var posAux = PathTargetPoint - transform.position;
            var shootDistance = posAux.magnitude;
            ShootDistance = shootDistance;

            CalculateFinalPos(posAux);

            ReplayMNG.Instance.StartRecordingAll();

            if (switchontime)
            {
                TimeScaleHelper.Instance.TimeOn();
            }

            // Button launches also do the hand-off work a swipe would do: disable the kicker's IK,
            // release the ball from the agent and start the ball camera.
            if (fromButton)
            {
                AIManager.Instance.LastAgentWithBall.GetComponent<AgentIK>().DisableShootIK();
                m_shootingAgent.EnableInteractionPlane(true);
                m_shootingAgent.SetAgentWithoutBall();
                StartCoroutine(FollowCameraConfigureNormal(false));
            }



            // Set just before StartPathMode, which reads this.SwipeMode to decide whether chasing
            // agents are checked.
            this.SwipeMode = swipeMode;

            StartPathMode(isDefender);

            SCEvents.Notify(SCEvents.SCEventTypes.BallLaunched);
        }

        public void IgnoreNextPathEndSetup()
        {
            m_ignorePathEndSetup = true;
        }

        public void RestoreIgnorePathEndFlag()
        {
            m_ignorePathEndSetup = false;
        }

        public void OnPathHalf(bool replay = false)
        {
            // Slow motion halfway along the path is skipped entirely during replays or when
            // SkipSlowmo is set. A detected goal shot gets a 0.25 slow-motion call; a plain
            // shoot-camera shot gets 0.75.
            if (SoccerCore.SkipSlowmo) return;

            if (!replay)
            {
                if (m_goalShoot != GoalShootType.NONE)
                {
                    TimeScaleHelper.Instance.Slomo(0.25f, 0.1f);
                }
                else if (m_useShootCamera)
                {
                    TimeScaleHelper.Instance.Slomo(0.75f, 0.1f);
                }
            }
        }

        public void OnPathFinished()
        {
            Debugger.Log("BALL", "Path mode finished. ignorePathEndSetup? " + m_ignorePathEndSetup);

            // Non-shoot, non-low flights land with a fixed downward speed of 4.5. The bounce is
            // that velocity reflected about up with the same magnitude: (10, -4.5, 0) becomes (10,
            // 4.5, 0). It is stored together with PathEndPoint.
            if (BallSwipe.Mode != SwipeMode.Shoot && !m_lowShoot)
            {
                Ball.BallRigidbody.velocity = new Vector3(Ball.velocity.x, -4.5f, Ball.velocity.z);

                Vector3 BouncedVel = Vector3.Reflect(Ball.BallRigidbody.velocity.normalized, Vector3.up) * Ball.BallRigidbody.velocity.magnitude;

                Ball.SetLastBounceVelAndPosition(BouncedVel, PathEndPoint);

                Debugger.Log("BALL", "BallVelocity at PathEnd :" + Ball.BallRigidbody.velocity);
            }

            // Low flights keep rolling flat, with no vertical speed.
            if (m_lowShoot)
            {
                Ball.BallRigidbody.velocity = new Vector3(Ball.velocity.x, 0, Ball.velocity.z);
            }

            // Unless the end setup is suppressed, a ball that has not already scored, gone out or
            // been caught is handed to gravity, and the time scale is brought back to the normal
            // on-scale.
            if (!m_ignorePathEndSetup)
            {
                if (!IsDone)
                {
                    Ball.MovementMode = BallMovementMode.Free;
                    Ball.BallRigidbody.useGravity = true;
                }
                TimeScaleHelper.Instance.Slomo(TimeScaleHelper.Instance.TimeOnScale, 0.2f);
            }
        }

        public void OnPathFinishing()
        {
            if (m_goalShoot != GoalShootType.NONE)
            {
                TimeScaleHelper.Instance.Slomo(0.25f, 0.1f);
            }
        }

        public void AddImpulse(Vector3 impulse)
        {
            // The ball must leave path or animation control before physics forces can move it.
            Ball.MovementMode = BallMovementMode.Free;
            Ball.BallRigidbody.AddForce(impulse, ForceMode.Impulse);
        }

        public void StartPathMode(bool isDefender = false)
        {
            // Switches the ball to curve following and timestamps the start. The collider shrinks
            // to radius 0.1 and is restored to 0.5 after 0.2 s of scaled time by RestoreCollider.
            // Chasing agents are checked only for non-shoot launches by attackers when time stop
            // is used.
            Debugger.Log("BALL", "Start path mode: isDefender: " + isDefender);

            Ball.MovementMode = BallMovementMode.Path;
            this.BallTarget.InitPath(m_ballCurve);
            Ball.BallCollider.radius = 0.1f;
            Ball.OwnerAgent = null;
            m_pathStartTime = Time.time;

            if (!isDefender && this.SwipeMode != SwipeMode.Shoot && SoccerCore.UseTimeStop)
            {
                AIManager.Instance.CheckChasingAgents();
            }

            Invoke("RestoreCollider", 0.2f);
        }

        void RestoreCollider()
        {
            Ball.BallCollider.radius = 0.5f;
        }

        private void CalculateFinalPos(Vector3 dir)
        {
            // Estimates how far the ball rolls past PathEndPoint from the launch length. For low
            // flights the length is scaled by 0.75 up to 7 m, 0.575 up to 12 m, 0.45 up to 20 m
            // and 0.35 beyond, then by 1.05: a 10 m pass gives 10 × 0.575 × 1.05 ≈ 6.04 m. Higher
            // flights combine a 1.2, 1.185 or 1.06 factor with a remap band chosen at 20 and 30 m.
            // It needs m_ballCurve for the direction.
            float mag = dir.magnitude;

            if (BallController.Instance.IsLowShoot)
            {
                if (mag <= 7.0f)
                {
                    mag *= 0.75f;
                }
                else if (mag > 7.0f && mag <= 12.0f)
                {
                    mag *= 0.575f;
                }
                else if (mag > 12.0f && mag <= 20.0f)
                {
                    mag *= 0.45f;
                }
                else if (mag > 20.0f)
                {
                    mag *= 0.35f;
                }

                mag *= 1.05f;
            }
            else
            {
                if (mag <= 30)
                {
                    if (mag <= 20)
                    {
                        mag = mag * 1.2f * RMath.Remap(Mathf.Min(mag, 20), 12, 35, 1.0f, 0.365f);
                    }
                    else
                    {
                        mag = mag * 1.185f * RMath.Remap(Mathf.Min(mag, 30), 12, 35, 1.0f, 0.375f);
                    }
                }
                else
                {
                    mag = mag * 1.06f * RMath.Remap(Mathf.Min(mag, 40), 12, 45, 1.0f, 0.34f);
                }
            }


            // The roll continues along the flat direction in which the curve ends.
            FinalBallPosition = Instance.PathEndPoint + GetFinalDirection() * mag;
            if (m_bouncePoint)
            {
                m_bouncePoint.transform.position = PathEndPoint;
                m_bouncePoint.FinalPos.transform.position = FinalBallPosition;
            }
            if (m_ballPostBounceInstance != null)
            {
                Destroy(m_ballPostBounceInstance);
            }

            // A new post-bounce marker is created only for non-shoot, non-low flights. Any earlier
            // marker was already destroyed above.
            if (this.SwipeMode != SwipeMode.Shoot && !m_lowShoot)
            {
                m_ballPostBounceInstance = Instantiate(ballPostBounce);
            }
        }

        public void OnCollision(Collider who, Collision collision)
        {
            // Hits on anything but ground or net end the scripted path early and record where the
            // ball was. A detected goal shot also eases back to normal time over 0.66.
            if (collision.transform.tag != "TAG_GROUND" && collision.transform.tag != "TAG_NET_COL")
            {
                if (m_goalShoot != GoalShootType.NONE)
                {
                    Telvano.TimeManagement.TimeScaleHelper.Instance.Slomo(Telvano.TimeManagement.TimeScaleHelper.Instance.TimeOnScale, 0.66f);
                }

                LastCollisionPosition = Ball.transform.position;

                BallTarget.ResetPath();
            }

            // BallCollided is sent on every hit, followed by one tag-specific event when the tag
            // is recognised.
            SCEvents.Notify(SCEvents.SCEventTypes.BallCollided);
            switch (collision.collider.tag)
            {
                case "TAG_NET_COL":
                    SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedNet);
                    break;

                case "TAG_GROUND":
                    SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedGround);
                    break;

                case "TAG_POST_COL":
                    SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedPost);
                    break;

                case "TAG_GOALKEEPER":
                    SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedGoalkeeper);
                    break;

                case "TAG_TRAINING_WALL":
                    SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedTrainingWall);
                    break;

                case "TAG_BARRIER":
                    SCEvents.Notify(SCEvents.SCEventTypes.BallCollidedTrainingBarrier);
                    break;

                default:
                    break;
            }
        }

        public void OnGoal()
        {
            // Reports the goal once, until the latch is reopened. Recording stops 2 s later in
            // scaled time so the celebration is captured. The result records who scored or
            // assisted, corner and woodwork flags, the flat distance from the launch point to the
            // goal center, and whether the last action point was a free kick or a penalty.
            if (m_dontSendEvents) return;

            m_dontSendEvents = true;

            StartCoroutine(DelayedStopRecording(2.0f));

            SequenceMNG.Instance.SequenceResultData.playerGoal = true;

            if (SequenceMNG.Instance.PlayerAgent == AIManager.Instance.LastAgentWithBall.gameObject)
            {
                SequenceMNG.Instance.SequenceResultData.heroGoal = true;
            }

            if (AIManager.Instance.LastAgentWithBall.WhoPassedMe != null &&
                (SequenceMNG.Instance.PlayerAgent == AIManager.Instance.LastAgentWithBall.WhoPassedMe.gameObject))
            {
                SequenceMNG.Instance.SequenceResultData.heroAssist = true;
            }

            SequenceMNG.Instance.SequenceResultData.topCorner = CornerDetection.TopCorner;
            SequenceMNG.Instance.SequenceResultData.bottomCorner = CornerDetection.BottomCorner;
            SequenceMNG.Instance.SequenceResultData.offTheWoodwork = m_woodwork;

            Vector3 pos = PathStartPoint;
            pos.y = 0;
            SequenceMNG.Instance.SequenceResultData.goalDistance = Vector3.Distance(AIManager.Instance.GoalCenterReference.position, pos);

            if (AIManager.Instance.LastAgentWithBall != null &&
                AIManager.Instance.LastAgentWithBall.LastExecutedActionPoint != null &&
                AIManager.Instance.LastAgentWithBall.LastExecutedActionPoint.ShootType == Telvano.SS.AI.ActionPoint.ShotType.FREEKICK)
            {
                SequenceMNG.Instance.SequenceResultData.freekickGoal = true;
            }
            else
            {
                SequenceMNG.Instance.SequenceResultData.freekickGoal = false;
            }

            if (AIManager.Instance.LastAgentWithBall != null &&
               AIManager.Instance.LastAgentWithBall.LastExecutedActionPoint != null &&
               AIManager.Instance.LastAgentWithBall.LastExecutedActionPoint.ShootType == Telvano.SS.AI.ActionPoint.ShotType.PENALTY)
            {
                SequenceMNG.Instance.SequenceResultData.penaltyGoal = true;
            }
            else
            {
                SequenceMNG.Instance.SequenceResultData.penaltyGoal = false;
            }

            SCEvents.Notify(SCEvents.SCEventTypes.BallGoal);
        }

        public void OnOut()
        {
            // Ignored after a goal or out was already reported, when a defender caught the ball,
            // or while a fail is already in progress. Otherwise recording stops at once and the
            // sequence fails with 0.66.
            if (m_dontSendEvents || BallCatchedByDefender || SequenceMNG.Instance.FailInProgress) return;

            m_dontSendEvents = true;
            SCEvents.Notify(SCEvents.SCEventTypes.BallOut);
            ReplayMNG.Instance.StopRecordingAll();

            SequenceMNG.Instance.SequenceFail(0.66f);
        }

        IEnumerator DelayedStopRecording(float time)
        {
            yield return new WaitForSeconds(time);
            ReplayMNG.Instance.StopRecordingAll();
        }

        public void SetWoodworkFlag()
        {
            m_woodwork = true;
        }

        public void ResetWoodworkFlag()
        {
            m_woodwork = false;
        }

        public void DontSendEvents()
        {
            m_dontSendEvents = true;
        }

        public void EnableSendEvents()
        {
            m_dontSendEvents = false;
        }

        public void InitAnimationMode(Agent ballOwner = null, bool disableCollider = false, float movementLerp = 1.0f)
        {

            // Attaches the ball to an agent's "Player:Dummy" child, preferring the agent with the
            // ball and otherwise a targeted agent that is controlling it. It does nothing once the
            // ball has scored, gone out or been caught.
            if (IsDone) return;

            Debugger.Log("BALL", "InitAnimationMode");

            this.Ball.OwnerAgent = ballOwner;
            this.BallTarget.transform.position = Ball.transform.position;
            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MIN_TIME;
            m_ballMovementLerp = movementLerp;

            Ball.MovementMode = BallMovementMode.Animation;
            if (AIManager.Instance.AgentWithBall != null)
            {
                BallTarget.InitFollow(AIManager.Instance.AgentWithBall.transform.Find("Player:Dummy"));
            }
            else if (BallSwipe.TargetedObject != null && BallSwipe.TargetedObject.GetComponent<Agent>() && BallSwipe.TargetedObject.GetComponent<Agent>().CurrentAgentStatus == Agent.AgentStatus.CONTROLLING)
            {
                BallTarget.InitFollow(BallSwipe.TargetedObject.transform.Find("Player:Dummy"));
            }

            if (disableCollider)
            {
                Ball.BallCollider.enabled = false;
            }

        }

        /// <summary>
        /// Same attachment as the overload above, but to an explicit target and without the
        /// finished-ball check.
        /// </summary>
        public void InitAnimationMode(Transform target, bool disableCollider = false, float movementLerp = 1.0f, Agent ballOwner = null)
        {
            Debugger.Log("BALL", "InitAnimationMode");
            this.Ball.OwnerAgent = ballOwner;
            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MIN_TIME;
            m_ballMovementLerp = movementLerp;
            Ball.MovementMode = BallMovementMode.Animation;
            BallTarget.InitFollow(target);

            if (disableCollider)
            {
                Ball.BallCollider.enabled = false;
            }
        }

        public void InitGoalKeeperAnimationMode(Transform target)
        {
            // Hands the ball to the goalkeeper: the collider is made a trigger and disabled.
            // GoalKeeper mode counts as done for IsDone.
            Debugger.Log("BALL", "InitGoalKeeperAnimationMode");
            Ball.BallCollider.isTrigger = true;
            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MIN_TIME;
            m_ballMovementLerp = 1.0f;
            Ball.MovementMode = BallMovementMode.GoalKeeper;
            Ball.BallCollider.enabled = false;
            BallTarget.InitFollow(target);
        }

        public void StopAnimationMode()
        {
            // Only a ball held in animation is released; it drops as a Free ball with zero
            // velocity.
            if (Ball.MovementMode == BallMovementMode.Animation)
            {
                Ball.MovementMode = BallMovementMode.Free;
                Ball.BallRigidbody.velocity = Vector3.zero;
            }
        }

        public void SetBallPosition(Vector3 pos, float movementLerp = 1.0f)
        {
            // Places the ball under animation control at pos. It also overwrites PathEndPoint, and
            // BallTarget starts from the ball's current position before being given pos.
            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MIN_TIME;
            Ball.MovementMode = BallMovementMode.Animation;
            m_ballMovementLerp = movementLerp;
            PathEndPoint = pos;
            transform.position = pos;
            BallTarget.transform.position = CurrentBallPosition();
            BallTarget.SetBallPosition(pos);
        }

        public void MoveDummyAlongPath()
        {
            // Flies a sibling object named "BallDummy" along the current curve for PathDuration.
            // It is kinematic and copies BallTarget each frame, then is released with
            // BallSim.LastBallVelocity. The parent must have that child.
            StartCoroutine(DummyBallTargetPosition(PathDuration));
            Transform dummy = transform.parent.Find("BallDummy");
            Rigidbody rb = dummy.GetComponent<Rigidbody>();
            rb.isKinematic = true;
            BallTarget.InitPath(m_ballCurve);
        }

        IEnumerator DummyBallTargetPosition(float time)
        {
            float t0 = Time.time;
            Transform dummy = transform.parent.Find("BallDummy");
            Rigidbody rb = dummy.GetComponent<Rigidbody>();

            while (Time.time - t0 < time)
            {
                dummy.position = BallTarget.transform.position;
                // Yielding any ordinary value waits one frame.
                yield return 1;
            }

            rb.isKinematic = false;
            rb.velocity = BallSim.LastBallVelocity;
        }

        public void OnSaveBallState()
        {
            BallSavedPosition = CurrentBallPosition();
            BallControllerSavedRotation = transform.rotation;
        }

        public void OnRestoreBallState()
        {
            Ball.BallCollider.enabled = true;
            Ball.BallTrailRenderer.enabled = true;
            Ball.BallTrailRenderer.time = SCPublicParams.Instance.BALL_TRAIL_MAX_TIME;
            transform.position = BallSavedPosition;
            // The next InitBallLaunch sees this flag and restarts from the saved position.
            m_afterRewind = true;

        }

        public void DisableSwipeFinish()
        {
            m_swipeEnabled = false;
        }

        public void EnableSwipeFinish()
        {
            m_swipeEnabled = true;
        }
    }

}
