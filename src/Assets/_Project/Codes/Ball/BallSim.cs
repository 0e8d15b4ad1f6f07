/*
 * Drives the ball's rigidbody on each physics step and reacts to its collisions and triggers. In
 * Path, Animation and GoalKeeper modes, FixedUpdate sets the velocity that moves the ball toward
 * Target and records it in the static LastBallVelocity. In any other mode the physics engine moves
 * the ball freely. OnCollisionEnter uses the current mode and the tag of the object hit to choose
 * the next mode and to compute a first-bounce velocity and position in the statics LastBounceVel
 * and LastBouncePos. That bounce is applied once per shot, guarded by swFirstBounceApplied, until
 * ResetTrail or Awake clears it. When SimulateFirstBounce is set, a bounce supplied earlier
 * through SetLastBounceVelAndPosition is replayed instead, and a hit on anything other than ground
 * or net starts a countdown that ends the play as Out.
 */
using System.Collections;
using Telvano.Debugging;
using Telvano.SoccerCORE;
using Telvano.SS.AI;
using Telvano.SS.CameraSystem;
using UnityEngine;

namespace Telvano.SS.Ball
{
    public class BallSim : MonoBehaviour
    {
        /// <summary>
        /// Point the ball is steered toward in FixedUpdate while in Path, Animation or GoalKeeper
        /// mode.
        /// </summary>
        public Transform Target;
        /// <summary>
        /// In Animation mode its rigidbody velocity decides whether the steering velocity is kept
        /// or zeroed. When it is null, Animation mode simply follows Target.
        /// </summary>
        public Agent OwnerAgent;
        /// <summary>
        /// Backing field for MovementMode. FixedUpdate reads it directly, and only writes through
        /// the property update PreviousMovementMode.
        /// </summary>
        [SerializeField] private BallMovementMode movementMode;
        public BallMovementMode PreviousMovementMode;
        public SphereCollider BallCollider;
        public TrailRenderer BallTrailRenderer;
        public Rigidbody BallRigidbody;
        /// <summary>
        /// Copy of the rigidbody velocity taken each FixedUpdate. It is also assigned directly when
        /// the ball hits the net, so the reflection below can use the reduced speed.
        /// </summary>
        public Vector3 velocity;
        /// <summary>
        /// Sampled in Path mode with TimeToPathEnd / PathDuration. Low shots scale it by 250 and
        /// high shots by -250, so the two kinds of shot spin in opposite directions.
        /// </summary>
        public AnimationCurve LowShotRotationCurve;
        public AnimationCurve HighShotRotationCurve;
        /// <summary>
        /// Multiplies the reflected speed only for Path-mode hits on objects other than net or
        /// ground; for example, 20 m/s in gives 19 m/s out.
        /// </summary>
        public float Restitution = 0.95f;
        /// <summary>
        /// Overwritten on every Path-mode FixedUpdate, so a value set in the inspector only matters
        /// outside Path mode.
        /// </summary>
        public float RotSpeed = 1;
        public float transition = 1;

        /// <summary>
        /// Static, so every instance shares it. Path-mode collisions reflect this steered velocity
        /// rather than the rigidbody's velocity at contact.
        /// </summary>
        public static Vector3 LastBallVelocity;
        /// <summary>
        /// Static first-bounce velocity and contact point. Null means no bounce has been computed
        /// for the current shot, which lets the next qualifying collision fill them in.
        /// </summary>
        public static Vector3? LastBounceVel = null;
        public static Vector3? LastBouncePos = null;
        /// <summary>
        /// When true, the next collision replays the stored bounce through OnCollisionFake. It is
        /// cleared after that single collision.
        /// </summary>
        public bool SimulateFirstBounce;

        private Vector3 m_desp;
        /// <summary>
        /// Static velocity set on each steered step and reset to zero in Awake.
        /// </summary>
        public static Vector3 m_prevVelocity;
        private BallController m_ballController;
        /// <summary>
        /// Ball position at the end of the last FixedUpdate; the anti-tunnelling ray starts from
        /// here.
        /// </summary>
        private Vector3 previousPosition;
        /// <summary>
        /// Keeps the first bounce from being applied more than once per shot.
        /// </summary>
        private bool swFirstBounceApplied = false;

        private bool waitRunning;
        /// <summary>
        /// Remaining seconds of the out countdown, reloaded to 1.33 each time the coroutine starts.
        /// </summary>
        private float waitAfterCollisionTime = 1.33f;
        private Coroutine m_waitAfterCollisionCoroutine;
        /// <summary>
        /// Fraction of the smallest extent kept back from a hit point when the sweep repositions
        /// the ball.
        /// </summary>
        public float skinWidth = .05f; //probably doesn't need to be changed 
        /// <summary>
        /// For a ball of radius 0.11, minimumExtent is 0.11, partialExtent is 0.11 × 0.95 = 0.1045
        /// and sqrMinimumExtent is 0.0121.
        /// </summary>
        private float minimumExtent, partialExtent, sqrMinimumExtent;

        public BallMovementMode MovementMode
        {
            get { return movementMode; }
            // Records the old mode even when the new value is the same, so PreviousMovementMode
            // can equal the current mode.
            set
            {
                PreviousMovementMode = movementMode;
                movementMode = value;
            }
        }

        private void Awake()
        {
            // The statics outlive any one instance, so they are cleared here to keep a previous
            // ball's bounce or velocity from leaking into this one. A trail time of zero shows no
            // trail.
            m_prevVelocity = Vector3.zero;
            BallCollider = GetComponent<SphereCollider>();
            BallTrailRenderer = GetComponent<TrailRenderer>();
            BallRigidbody = GetComponent<Rigidbody>();
            LastBouncePos = LastBounceVel = null;
            swFirstBounceApplied = false;
            BallTrailRenderer.time = 0;
        }

        // Use this for initialization
        private void Start()
        {
            m_ballController = BallController.Instance;
            // Seeds the sweep origin so the first FixedUpdate does not cast a ray from the world
            // origin.
            previousPosition = BallRigidbody.position;

            // Uses the world-space bounds of the collider, read once at Start; scaling the ball
            // later does not update these extents.
            minimumExtent = Mathf.Min(Mathf.Min(BallCollider.bounds.extents.x, BallCollider.bounds.extents.y),
                BallCollider.bounds.extents.z);
            partialExtent = minimumExtent * (1f - skinWidth);
            sqrMinimumExtent = minimumExtent * minimumExtent;
        }


        /// <summary>
        /// Prepares for a new shot. Clearing the bounce state lets the next collision compute and
        /// apply a fresh first bounce. Resetting previousPosition keeps FixedUpdate from casting a
        /// sweep ray across the jump from the old position.
        /// </summary>
        public void ResetTrail()
        {
            LastBouncePos = null;
            LastBounceVel = null;
            swFirstBounceApplied = false;
            BallTrailRenderer.Clear();
            BallTrailRenderer.time = 0;
            previousPosition = BallRigidbody.position;
        }

        /// <summary>
        /// Counts down 1.33 seconds of frame time, then declares the ball Out unless it has reached
        /// Goal mode or training is active. It exits at once when the chosen agent is being
        /// controlled. Callers stop any running instance before starting a new one, so only one
        /// countdown runs.
        /// </summary>
        private IEnumerator WaitAfterCollision()
        {
            Agent currentAgent = AIManager.Instance.TheChosenOne;

            if (currentAgent != null && currentAgent.IsControlling)
            {
                yield break;
            }

            waitRunning = true;
            waitAfterCollisionTime = 1.33f;
            while (waitAfterCollisionTime > 0)
            {
                waitAfterCollisionTime -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            if (MovementMode != BallMovementMode.Goal && !SoccerCore.IsTraining)
            {
                MovementMode = BallMovementMode.Out;
                m_ballController.OnOut();
            }
        }

        /// <summary>
        /// Works in three stages. First, a bounce decision that depends on the mode, skipped in
        /// GoalKeeper mode or once the controller reports done. Second, a one-time application of
        /// the first bounce. Third, follow-up steps based on the tag, which run on every path,
        /// including the simulated one.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            if (SimulateFirstBounce)
            {
                OnCollisionFake(collision);
            }
            else if (MovementMode != BallMovementMode.GoalKeeper && !BallController.Instance.IsDone)
            {
                // RMath.RoundVector3 is applied and the result written back, so the rigidbody and
                // the net reflections below start from the same value.
                Vector3 ballVelocity = BallRigidbody.velocity;
                RMath.RoundVector3(ref ballVelocity, 1);
                BallRigidbody.velocity = ballVelocity;

                // Only the first contact's normal is used, even when the collision reports several
                // contacts.
                Vector3 collisionNormal = collision.contacts[0].normal;
                RMath.RoundVector3(ref collisionNormal, 1);

                if (MovementMode == BallMovementMode.Path)
                {
                    // High shots stop following the path here and fall under gravity. Low shots
                    // keep being steered toward Target.
                    if (!BallController.Instance.IsLowShoot)
                    {
                        Debugger.Log("COLLISION", "Ball Collision with: " + collision.transform.name + " tag:" + collision.transform.tag + " PATH");
                        BallController.Instance.BallTarget.StopFollow();
                        BallRigidbody.useGravity = true;
                    }

                    // The net cuts the speed to 9%, for example 20 m/s to 1.8 m/s. The bounce
                    // reflects this reduced velocity, so the later reapplication keeps the ball
                    // slow.
                    if (collision.transform.tag == "TAG_NET_COL")
                    {
                        velocity = BallRigidbody.velocity = ballVelocity * 0.09f;
                        MovementMode = BallMovementMode.Out;
                        Debugger.Log("COLLISION", "Collision with NET during PATH");

                        if (!LastBounceVel.HasValue)
                        {
                            LastBouncePos = transform.position;
                            LastBounceVel = Vector3.Reflect(velocity.normalized, collisionNormal) * velocity.magnitude;
                        }
                    }
                    else if (collision.transform.tag == "TAG_GROUND")
                    {
                        // A ground hit ends a high shot's path through OnPathFinished. Low shots
                        // ignore the ground while they are still being steered.
                        if (!BallController.Instance.IsLowShoot)
                        {
                            Debugger.Log("COLLISION", "Collision with GROUND during PATH");
                            if (MovementMode == BallMovementMode.Path && collision.transform.tag == "TAG_GROUND")
                            {
                                BallController.Instance.BallTarget.StopFollow();
                                BallController.Instance.OnPathFinished();
                            }
                        }
                    }
                    else
                    {
                        Debugger.Log("TAG_BALL", "Collision with " + collision.transform.tag + " during PATH");

                        if (!LastBounceVel.HasValue)
                        {
                            // Example: LastBallVelocity (0,0,20) against normal (0,0,-1) gives
                            // (0,0,-20) × 0.95 = (0,0,-19).
                            LastBouncePos = transform.position;
                            LastBounceVel = Vector3.Reflect(LastBallVelocity.normalized, collisionNormal) * LastBallVelocity.magnitude * Restitution;
                        }

                        if (collision.transform.tag == "TAG_GOALKEEPER")
                        {
                            // A goalkeeper hit also mirrors the sideways (x) component of the
                            // bounce.
                            Vector3 bounceVel = LastBounceVel.Value;
                            bounceVel.x *= -1f;
                            LastBounceVel = bounceVel;
                        }

                        // Agents and barriers end the play as Out. Any other object leaves the
                        // ball Free under physics.
                        if (collision.transform.tag == "TAG_AGENT" || collision.transform.tag == "TAG_BARRIER")
                        {
                            MovementMode = BallMovementMode.Out;
                        }
                        else
                        {
                            MovementMode = BallMovementMode.Free;
                        }

                        // Once the path is broken, AI interception and behaviour trees are halted.
                        AIManager.Instance.StopInterceptionCheck();
                        AIManager.Instance.StopAllBehaviourTrees();

                        if (SSCamera.Instance.StopOnBallCollision)
                        {
                            SSCamera.Instance.StopSmoothly(0.5f, 0f);
                        }
                    }
                }
                else if (MovementMode != BallMovementMode.Animation)
                {
                    // This branch covers every mode other than Path, Animation and GoalKeeper, for
                    // example Free, Out and Goal. Hits on anything but ground or net are only
                    // logged here.
                    Debugger.Log("COLLISION", "Ball Collision with: " + collision.transform.name + " tag:" + collision.transform.tag + " FREE " + BallRigidbody.velocity);

                    if (collision.transform.tag != "TAG_GROUND" && collision.transform.tag != "TAG_NET_COL")
                    {
                        if (collision.transform.tag == "TAG_POST_COL")
                        {
                            Debugger.Log("COLLISION", "Colllision with POST during FREE");
                        }
                        else
                        {
                            Debugger.Log("COLLISION", "Colllision with GOALKEEPER during FREE");
                        }
                    }
                    else if (collision.transform.tag == "TAG_NET_COL")
                    {
                        // The inner net is recognised by object name rather than tag. Touching it
                        // counts as a goal and calls OnGoal.
                        if (collision.gameObject.name == "NetInsideCollider")
                        {
                            Debugger.Log("COLLISION", "Colllision with INSIDE NET during FREE, call GOAL");
                            velocity = BallRigidbody.velocity = ballVelocity * 0.09f;
                            MovementMode = BallMovementMode.Goal;
                            m_ballController.OnGoal();

                            if (!LastBounceVel.HasValue)
                            {
                                LastBouncePos = transform.position;
                                LastBounceVel = Vector3.Reflect(velocity.normalized, collisionNormal) * velocity.magnitude;
                            }
                        }
                        else
                        {
                            Debugger.Log("COLLISION", "Colllision with NET during FREE");
                            velocity = BallRigidbody.velocity = ballVelocity * 0.09f;
                            MovementMode = BallMovementMode.Out;

                            if (!LastBounceVel.HasValue)
                            {
                                LastBouncePos = transform.position;
                                LastBounceVel = Vector3.Reflect(velocity.normalized, collisionNormal) * velocity.magnitude;
                            }
                        }
                    }
                }

                // Zeroes velocity and spin, then adds LastBounceVel as a velocity change, so the
                // ball leaves with exactly that velocity. The stored value may come from the
                // branches above or from SetLastBounceVelAndPosition.
                if (LastBounceVel.HasValue && !swFirstBounceApplied)
                {
                    RMath.RoundVector3(ref LastBounceVel, 1);
                    RMath.RoundVector3(ref LastBouncePos, 3);

                    BallRigidbody.velocity = Vector3.zero;
                    BallRigidbody.angularVelocity = Vector3.zero;
                    BallRigidbody.AddForce(LastBounceVel.Value, ForceMode.VelocityChange);
                    Debugger.Log("BALL", "Apply FirtstBounce " + LastBounceVel);

                    // Ground bounces do not start the out countdown; any other hit restarts it.
                    if (collision.transform.tag != "TAG_GROUND")
                    {
                        if (m_waitAfterCollisionCoroutine != null)
                        {
                            StopCoroutine(m_waitAfterCollisionCoroutine);
                        }

                        m_waitAfterCollisionCoroutine = StartCoroutine(WaitAfterCollision());
                    }

                    swFirstBounceApplied = true;
                }

                // Reached after any collision that passed the mode and done checks.
                BallController.Instance.SwipeMode = SwipeMode.Default;
            }

            // Runs regardless of the guards above, so any hit other than ground or net restarts
            // the countdown, even after the controller reports done.
            if (collision.transform.tag != "TAG_GROUND" && collision.transform.tag != "TAG_NET_COL")
            {
                Debugger.Log("COLLISION", "WaitAfter POST or GOALKEEPER " + collision.transform.name);

                if (m_waitAfterCollisionCoroutine != null)
                {
                    StopCoroutine(m_waitAfterCollisionCoroutine);
                }

                m_waitAfterCollisionCoroutine = StartCoroutine(WaitAfterCollision());
            }

            if (collision.transform.tag == "TAG_NET_COL")
            {
                // Every net contact scales the current rigidbody velocity by 0.09 and restarts the
                // countdown.
                BallRigidbody.velocity *= 0.09f;
                Debugger.Log("COLLISION", "(isDone -> Colllision with NET " + collision.transform.name);

                if (m_waitAfterCollisionCoroutine != null)
                {
                    StopCoroutine(m_waitAfterCollisionCoroutine);
                }

                m_waitAfterCollisionCoroutine = StartCoroutine(WaitAfterCollision());
            }

            // The controller is told about collisions except while the ball is animated or held by
            // the goalkeeper.
            if (MovementMode != BallMovementMode.Animation && MovementMode != BallMovementMode.GoalKeeper)
            {
                BallController.Instance.OnCollision(BallCollider, collision);
            }
        }

        /// <summary>
        /// Sets the last bounce vel and position.
        /// </summary>
        /// <param name="lastBounceVel">Last bounce vel.</param>
        /// <param name="lastBouncePos">Last bounce position.</param>
        public void SetLastBounceVelAndPosition(Vector3 lastBounceVel, Vector3 lastBouncePos)
        {
            Debugger.Log("BACKENDMNG", $"SetLastBounceVelAndPosition: LastBounceVel: {lastBounceVel} LastBouncePos:{lastBouncePos}");
            // OnCollisionFake reads both values with .Value, so both must be set before
            // SimulateFirstBounce is turned on.
            LastBouncePos = lastBouncePos;
            LastBounceVel = lastBounceVel;
        }

        /// <summary>
        /// Sets the force to the ball.
        /// </summary>
        /// <param name="collision">The collision.</param>
        private void OnCollisionFake(Collision collision)
        {
            Debugger.Log("COLLISION", $"FAKE COLLISION LastBounceVel: {LastBounceVel} LastBouncePos:{LastBouncePos}");
            Debugger.Log("BACKENDMNG", $"OnCollisionOnlineFake: LastBounceVel: {LastBounceVel} LastBouncePos:{LastBouncePos}");

            // On the first simulated hit, the ball is moved to the stored contact point and given
            // the stored velocity. A null in either value throws InvalidOperationException.
            if (!swFirstBounceApplied)
            {
                BallRigidbody.velocity = Vector3.zero;
                BallRigidbody.angularVelocity = Vector3.zero;

                transform.position = LastBouncePos.Value;
                transform.GetComponent<Rigidbody>().AddForce(LastBounceVel.Value, ForceMode.VelocityChange);
                swFirstBounceApplied = true;

                if (collision.transform.tag != "TAG_GROUND" && collision.transform.tag != "TAG_NET_COL")
                {
                    if (m_waitAfterCollisionCoroutine != null)
                    {
                        StopCoroutine(m_waitAfterCollisionCoroutine);
                    }

                    m_waitAfterCollisionCoroutine = StartCoroutine(WaitAfterCollision());
                    BallController.Instance.OnCollision(BallCollider, collision);
                }
            }
            else
            {
                // Reached only when the first bounce was already applied for this shot. A net hit
                // then slows the ball to 9% and marks it Out.
                if (collision.transform.tag == "TAG_NET_COL")
                {
                    BallRigidbody.velocity *= 0.09f;
                    MovementMode = BallMovementMode.Out;
                }

                BallController.Instance.OnCollision(BallCollider, collision);
            }

            // Only one collision goes through this method. After it returns, OnCollisionEnter
            // still runs its own tag checks for the same collision.
            SimulateFirstBounce = false;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!SoccerCore.IsTraining)
            {
                // Once the controller reports done, only a goal-trigger entry while in GoalKeeper
                // mode still counts.
                if (!BallController.Instance.IsDone ||
                    (MovementMode == BallMovementMode.GoalKeeper && other.tag == "TAG_GOAL_TRIGGER"))
                {
                    // Triggers crossed while a replay plays do not change the outcome.
                    if (!ReplayMNG.Instance.Playing && other.tag == "TAG_GOAL_TRIGGER")
                    {
                        if (m_waitAfterCollisionCoroutine != null) StopCoroutine(m_waitAfterCollisionCoroutine);
                        MovementMode = BallMovementMode.Goal;
                        m_ballController.OnGoal();
                    }

                    if (!ReplayMNG.Instance.Playing && other.tag == "TAG_OUT_TRIGGER")
                    {
                        if (m_waitAfterCollisionCoroutine != null) StopCoroutine(m_waitAfterCollisionCoroutine);
                        MovementMode = BallMovementMode.Out;
                        m_ballController.OnOut();
                    }
                }
            }
            else
            {
                // Training mode sends targets, rings, goals and outs to TrainingPlay instead of
                // the ball controller.
                if (!BallController.Instance.IsDone)
                {
                    if (other.tag == "TAG_TRAINING_TARGET")
                    {
                        DianasPrefab dp = other.GetComponent<DianasPrefab>();
                        if (dp != null)
                        {
                            dp.PlayAnimation();
                        }

                        TrainingPlay.Instance.OnTarget();
                    }

                    if (other.tag == "TAG_TRAINING_RING")
                    {
                        TrainingPlay.Instance.OnRing();
                    }

                    if (other.tag == "TAG_GOAL_TRIGGER")
                    {
                        // Stops every coroutine on this component, which includes the out
                        // countdown.
                        StopAllCoroutines();

                        MovementMode = BallMovementMode.Goal;
                        TrainingPlay.Instance.OnGoal();
                    }

                    if (other.tag == "TAG_OUT_TRIGGER")
                    {
                        StopAllCoroutines();

                        MovementMode = BallMovementMode.Out;
                        TrainingPlay.Instance.OnOut();
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            // Bit mask for the sweep raycast below. It is rebuilt on every step from the layer
            // name.
            int layer = 1 << LayerMask.NameToLayer(TAGS.LAYER_INTERACT_BALL);

            if (movementMode == BallMovementMode.Path || movementMode == BallMovementMode.Animation ||
                   movementMode == BallMovementMode.GoalKeeper)
            {
                // Velocity that would close the remaining gap in one fixed step, scaled by
                // BallMovementLerp. Example: a target 0.5 m away with a 0.02 s step gives 25 m/s,
                // and a lerp of 0.2 gives 5 m/s.
                m_desp = (Target.position - transform.position) / Time.fixedDeltaTime;
                
                m_desp *= m_ballController.BallMovementLerp;

                Vector3 newVelocity = m_desp;

                BallRigidbody.velocity = newVelocity;

                m_prevVelocity = newVelocity;
                
                // Rounded to one decimal only after the rigidbody velocity is set, so only
                // LastBallVelocity holds the rounded value.
                m_desp.x = (float)System.Math.Round(m_desp.x, 1);
                m_desp.y = (float)System.Math.Round(m_desp.y, 1);
                m_desp.z = (float)System.Math.Round(m_desp.z, 1);
                    
                LastBallVelocity = m_desp;

                if (movementMode == BallMovementMode.Path)
                {
                    RotSpeed = m_ballController.IsLowShoot
                        ? 250 * LowShotRotationCurve.Evaluate(m_ballController.TimeToPathEnd / m_ballController.PathDuration)
                        : -250 * HighShotRotationCurve.Evaluate(m_ballController.TimeToPathEnd / m_ballController.PathDuration);

                    Vector3 projected = m_desp;
                    projected.y = 0;
                    // Horizontal axis perpendicular to the ball's horizontal direction of travel.
                    // Moving along +z gives the +x axis.
                    Vector3 direction = Vector3.Cross(Vector3.up, projected.normalized);
                    
                    // With a 0.02 s step, sin(45°) × Rad2Deg × 0.02 is about 0.81, so a curve
                    // value of 1 on a low shot requests an angular velocity of about 202 about
                    // that axis.
                    BallRigidbody.angularVelocity = (direction * Mathf.Sin(Mathf.Deg2Rad * 45) * Mathf.Rad2Deg * Time.fixedDeltaTime) * RotSpeed;
                }
                else if (movementMode == BallMovementMode.Animation && OwnerAgent != null)
                {
                    // Zeroes the steering velocity when it points against the owner's velocity,
                    // with a negative dot product. A zero steering vector gives a dot product of 0
                    // and is kept.
                    m_desp = Vector3.Dot(m_desp.normalized, OwnerAgent.RigidBody.velocity) >= 0 ? m_desp : Vector3.zero;

                    BallRigidbody.velocity = m_desp;
                }
            }

            velocity = BallRigidbody.velocity;

            // The sweep runs for Path mode outside replays, for Free mode, and whenever the
            // controller reports done.
            if (((!ReplayMNG.Instance.Playing && MovementMode == BallMovementMode.Path) || (BallController.Instance.IsDone) || MovementMode == BallMovementMode.Free))
            {
                var movementThisStep = BallRigidbody.position - previousPosition;
                var movementSqrMagnitude = movementThisStep.sqrMagnitude;

                //check for objects in front of the ball with a raycast
                if (movementSqrMagnitude > sqrMinimumExtent)
                {
                    var movementMagnitude = Mathf.Sqrt(movementSqrMagnitude);
                    var hitInfos = Physics.RaycastAll(previousPosition, movementThisStep, movementMagnitude, layer);
                    // Sorted from farthest to nearest, so the last non-trigger hit processed, the
                    // nearest one, sets the final position.
                    System.Array.Sort(hitInfos, (a, b) => b.distance.CompareTo(a.distance));

                    for (int i = 0; i < hitInfos.Length; i++)
                    {
                        Debug.DrawLine(previousPosition, previousPosition + movementThisStep * movementMagnitude, Color.green, 0.5f);

                        var hit = hitInfos[i];

                        if (hit.collider == false)
                        {
                            return;
                        }

                        if (hit.collider.isTrigger == false)
                        {
                            Debugger.Log("BALL", hit.collider.name);

                            // Places the ball partialExtent short of the hit point along the
                            // direction of travel, so it rests against the surface instead of
                            // passing through it.
                            BallRigidbody.position = hit.point - (movementThisStep / movementMagnitude) * partialExtent;
                        }
                    }
                }
            }

            // Stored before the height clamp below, so the next sweep starts from the unclamped
            // position.
            previousPosition = BallRigidbody.position;

            Vector3 tempPosition = BallRigidbody.position;
            // Keeps the ball at or above 0.125 in height before its position is written back.
            if (tempPosition.y < 0.125f)
            {
                tempPosition.y = 0.125f;
            }

            RMath.RoundVector3(ref tempPosition, 3);
            transform.position = tempPosition;
        }
    }
}
