/*
 * Runs as a Behavior Designer conditional that steers an agent onto the ball's interception each
 * tick. It returns Success once the agent starts a kick, a ball control or a stand tackle, and
 * Running while it is still getting there. OnStart builds a fresh 2D intercept calculator and
 * subscribes to the post-bounce point cache, whose handler corrects the stored intercept point's
 * height once and then unsubscribes. OnUpdate waits for AIManager's intercept post-processing and
 * lets the attacker adopt a new candidate point. It then branches on the agent's
 * CurrentInterceptionMode into kick timing, a normal chase with a control offset, or a chase of
 * the free ball. The AIManager helpers InterceptionKickHelperGo and OffsetGO are repositioned on
 * each use to turn a local control offset into a world point, and OnEnd clears the per-run flags.
 */
using Telvano.SS.Ball;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using Telvano.Debugging;

namespace Telvano.SS.AI
{
    /// <summary>
    /// Checks if the agent has reached its target.
    /// </summary>
    [TaskCategory("Telvano")]
    [TaskDescription("Checks if the agent has reached its target.")]
    public class OnInterceptTargetReached : SSConditional
    {
        #region PRIVATE VARIABLES
        /// <summary>
        /// Post-bounce source fetched in OnStart; it may be null, in which case no height
        /// correction is subscribed.
        /// </summary>
        private BallPostBounce m_ballPostBounce;
        private bool m_cachedPointsGot;
        /// <summary>
        /// Reused across ticks; its four inputs are overwritten in the chasing-ball branch before
        /// any of its results are read.
        /// </summary>
        private CInterceptCalculator2d m_calculator2D;
        private Transform m_transform;
        /// <summary>
        /// Makes SavedNextPoint be looked up once per task run; OnEnd clears it so the next run
        /// looks it up again.
        /// </summary>
        private bool m_savedNextPointSet;
        /// <summary>
        /// Set by CheckOtherChaserPoint after it reassigns a point, so that reassignment happens at
        /// most once per run.
        /// </summary>
        private bool m_makingAPlayModeSet;
        #endregion

        #region PUBLIC METHODS
        public override void OnStart()
        {
            // Must run first: the base OnStart fetches m_agent from this GameObject, and OnUpdate
            // and the callbacks depend on it.
            base.OnStart();

            m_calculator2D = new CInterceptCalculator2d();

            m_transform = transform;

            // Post bounce.
            m_ballPostBounce = BallController.Instance.GetPostBounceInstance();
            if (m_ballPostBounce != null)
            {
                // The handler removes itself when invoked, so it corrects the stored point once
                // per subscription.
                m_ballPostBounce.OnPointsCachedCallback += OnPostPathEndPointsCached;
            }
        }

        public override void OnEnd()
        {
            // Clearing these lets the next run look up SavedNextPoint again and lets
            // CheckOtherChaserPoint act once more.
            m_savedNextPointSet = false;
            m_cachedPointsGot = false;
            m_makingAPlayModeSet = false;
        }

        /// <summary>
        /// Chequeamos si nos encontramos cerca de nuestra posición target.
        /// Si es así, cancelamos ir a por el path.
        /// </summary>
        /// <returns></returns>
        public override TaskStatus OnUpdate()
        {
            // A Unity object compares false when missing or destroyed, so a task on a GameObject
            // without an Agent fails here.
            if (!m_agent)
            {
                return TaskStatus.Failure;
            }

            // Nothing moves until AIManager reports the interception post-processed; until then
            // the task keeps Running without touching the agent.
            if (!AIManager.Instance.InterceptPostProcessed)
            {
                return TaskStatus.Running;
            }

            // Only the attacker consumes the post-process result. It takes the new candidate point
            // when AttackerNeedChanges is set and resets the post-process state whether or not a
            // change was needed, while defenders leave that state alone.
            if (m_agent.IsAttacker)
            {
                if (AIManager.Instance.AttackerNeedChanges)
                {                    
                    Debugger.Log("AGENT", "Agente atacante actualiza su punto de intercepción.");
                    Debugger.Log("AI", "Agente atacante actualiza su punto de intercepción.");

                    // OnPostProcessPointChanged stores the point, starts the move and switches the
                    // mode to CHASING_NORMAL, so the branches below already use the new point this
                    // tick.
                    OnPostProcessPointChanged(AIManager.Instance.GetNewAttackerCandidatePoint());
                }     
                
                AIManager.Instance.ResetInterceptPostProcess();
            }

            if (!m_savedNextPointSet)
            {
                // The action point closest to the target position, used below for the facing
                // angle.
                m_agent.SavedNextPoint = AIManager.Instance.ActionManager.FindClosestPoint(m_agent.TargetPosition);
                m_savedNextPointSet = true;
            }

            #region GIRO DE LA BOLA

            // Signed angle about world up between the agent's facing and the direction to
            // SavedNextPoint's closest bounds point. Despite its name it is an angle: its
            // magnitude is tested against 85 in the normal chase, and it selects control offsets
            // and delays in both chase branches, while the kick branch ignores it.
            float angleDot = RMath.AngleSigned(m_transform.forward, (m_agent.SavedNextPoint.ClosestPointOnBounds - m_transform.position).normalized, Vector3.up);
            #endregion

            #region INTERCEPCIÓN CHUT
            // Kick timing works on remaining time = BallTimeToReach - ElapsedTimeFromStart.
            // Example: ball due at 2.0, elapsed 1.6 and AnimDelay 0.5 give 0.4, which is within
            // 0.5, so the kick animation starts if the agent is not Shooting. With AnimDelay not
            // negative, the Success branch is reached only once Shooting is true and the remaining
            // time has dropped to zero or below.
            if (m_agent.CurrentInterceptionMode == Agent.InterceptionMode.CHASING_INTERCEPTION_KICK)
            {
                m_agent.ShowLogMsg("m_agent.StoredInterceptPoint.PathProportion:" + m_agent.StoredInterceptPoint.Value.BallTimeToReach);
                m_agent.ShowLogMsg("m_agent.StoredInterceptPoint.PathDuration:" + BallController.Instance.PathDuration);
                m_agent.ShowLogMsg("AnimDelay:" + m_agent.CurrentInterceptionKickData.AnimDelay);
                m_agent.ShowLogMsg("(m_agent.StoredInterceptPoint.Value.PathProportion * BallController.Instance.PathDuration) - BallController.Instance.ElapsedTimeFromStart:" + (m_agent.StoredInterceptPoint.Value.BallTimeToReach - BallController.Instance.ElapsedTimeFromStart));

                if (m_agent.CheckTargetReached())
                {
                    // Stops the agent at its target while the timing checks below keep running.
                    m_agent.SetSpeed(0.0f);
                }

                // Si somos defensa y no somos los elegidos no activamos las comprobaciones de animación stop.
                if (m_agent.AgentType == SCTypes.AgentType.Defensa && !m_agent.AmITheChosenOne())
                {
                    m_agent.IgnoreAnimStopTimeEvent = true;
                }                

                if (!m_agent.Shooting && (m_agent.StoredInterceptPoint.Value.BallTimeToReach - BallController.Instance.ElapsedTimeFromStart) <= m_agent.CurrentInterceptionKickData.AnimDelay)
                {
                    StartCoroutine(m_agent.StartInterceptionKickAnimationAndPositionLerp());
                }
                else if ((m_agent.StoredInterceptPoint.Value.BallTimeToReach - BallController.Instance.ElapsedTimeFromStart) <= 0.0f)
                {
                    // Kicking away.
                    if (m_agent.AmITheChosenOne())
                    {
                        // Only the chosen agent applies the post-kick setup with the intercept
                        // point; any other agent in this mode still finishes with Success.
                        m_agent.InterceptionKickPostConfig(m_agent.StoredInterceptPoint.Value.Point, true);
                    }

                    // Every Success path in this task clears IsLongPass first.
                    m_agent.IsLongPass = false;

                    return TaskStatus.Success;
                }

                // Still waiting for the kick window or the ball.
                return TaskStatus.Running;
            }
            #endregion

            #region PERSIGUE NORMAL
            // Normal chase: the chosen, controllable agent runs to an offset around the stored
            // intercept point and starts control when the remaining time fits the control delay.
            if (m_agent.CurrentInterceptionMode == Agent.InterceptionMode.CHASING_NORMAL)
            {
                if (!m_agent.ImpossibleControl && m_agent.AmITheChosenOne() && m_agent.CurrentAgentStatus != Agent.AgentStatus.CONTROLLING)
                {
                    BallController.BallPoint interceptionPoint = m_agent.StoredInterceptPoint.Value;

                    #region OFFSET CALCULATION
                    // The helper is placed at the intercept point with the agent's rotation, and
                    // OffsetGO gets the control offset for the ball height and angle as its local
                    // position. finalPoint is then read back as OffsetGO's world position. The
                    // offset is always taken in DEFAULT mode, even when WAITING_BALL is chosen
                    // below.
                    AIManager.Instance.InterceptionKickHelperGo.transform.position = interceptionPoint.XZPoint;
                    AIManager.Instance.InterceptionKickHelperGo.transform.rotation = transform.rotation;
                    AIManager.Instance.OffsetGO.transform.localPosition = SCValues.GetControlOffset(interceptionPoint.Point.y, angleDot, Agent.BallControlMode.DEFAULT);
                    Vector3 finalPoint = AIManager.Instance.OffsetGO.transform.position;

                    // Clamped to 0..MaxSpeed, so a negative or excessive required speed never
                    // reaches Move.
                    float speedToReachPoint = m_agent.CalculateSpeedToReachBallPointWithOffset(interceptionPoint, finalPoint);
                    speedToReachPoint = Mathf.Clamp(speedToReachPoint, 0, m_agent.MaxSpeed);
                    #endregion

                    #region MOVIMIENTO Y COMPROBAR CONTROL
                    // Angle at the path start between the directions to the agent and to the
                    // intercept point. At 25 or less, and with no long pass, the ball's transform
                    // is passed as Move's second argument. Above 25, for example 40, or on a long
                    // pass, the intercept XZ point is passed instead.
                    float storedInterceptPointAngle = Vector3.Angle(transform.position - BallController.Instance.PathStartPoint, interceptionPoint.XZPoint - BallController.Instance.PathStartPoint);
                    bool pointAtRightFromPath = storedInterceptPointAngle > 25.0f ? false : true;
                    if (pointAtRightFromPath && !m_agent.IsLongPass)
                    {
                        m_agent.Move(finalPoint, BallController.Instance.Ball.transform, speedToReachPoint);
                    }
                    else
                    {
                        m_agent.Move(finalPoint, interceptionPoint.XZPoint, speedToReachPoint);
                    }

                    // WAITING_BALL only when the agent is at its target, the angle magnitude is at
                    // least 85 and the intercept height is under 0.2; for example, angle -90 at
                    // height 0.1 qualifies, but angle 60 does not.
                    Agent.BallControlMode ballControlMode;
                    if (m_agent.CheckTargetReached() && (Mathf.Abs(angleDot) >= 85.0f) && interceptionPoint.Point.y < 0.2f)
                    {
                        ballControlMode = Agent.BallControlMode.WAITING_BALL;
                    }
                    else
                    {
                        ballControlMode = Agent.BallControlMode.DEFAULT;
                    }

                    // Control starts when the remaining time fits inside the delay for this
                    // height, angle and mode. Example: BallTimeToReach 3.0 and elapsed 2.7 with
                    // delay 0.35 give 0.3 <= 0.35, so BallControl runs and the task succeeds.
                    if (!m_agent.ImpossibleControl && interceptionPoint.BallTimeToReach - BallController.Instance.ElapsedTimeFromStart <= SCValues.GetControlDelay(interceptionPoint.Point.y, angleDot, ballControlMode))
                    {
                        m_agent.ShowLogMsg("[ChasingNormal] Agent starts control.");
                        m_agent.BallControl(interceptionPoint.Point.y, ballControlMode);
                        m_agent.IsLongPass = false;

                        return TaskStatus.Success;
                    }
                    #endregion
                }

                // && binds tighter than ||, so this holds when the target is reached, or the agent
                // is controlling, or control is impossible while the ball moves freely. Falling
                // out of this block reaches the final Running.
                if (m_agent.CheckTargetReached() || m_agent.CurrentAgentStatus == Agent.AgentStatus.CONTROLLING || m_agent.ImpossibleControl && BallController.Instance.Ball.MovementMode == BallMovementMode.Free)
                {
                    // Impossible control hands the agent over to CHASING_BALL with a cleared
                    // intercept point, so a later OnUpdate takes the chasing-ball branch.
                    if (m_agent.ImpossibleControl)
                    {
                        // No possible control debido a una desviación bestia de la pelota.
                        m_agent.CurrentInterceptionMode = Agent.InterceptionMode.CHASING_BALL;
                        Debugger.Log("AI", "CHASING BALL , ???");
                        m_agent.ImpossibleControl = false;
                        m_agent.ClearInterceptPoint();
                    }
                    
                    return TaskStatus.Running;
                }
            }
            #endregion

            #region PERSIGUIENDO A LA PELOTA
            else if (m_agent.CurrentInterceptionMode == Agent.InterceptionMode.CHASING_BALL)                
            {
                // The 2D chase runs only while the ball is Free; otherwise the agent waits to
                // reach its target and tackles.
                if (BallController.Instance.Ball.MovementMode == BallMovementMode.Free)
                {
                    // Es posible que estemos en este modo aunque hemos realizado un nuevo punto de intercepción -> 
                    // el PaDa no ha "reaccionado" todavía al nuevo punto.
                    m_agent.ImpossibleControl = false;

                    // A long pass is left alone while all three of these hold: squared distance to
                    // the final ball position over 1, squared distance to the target over 0.5
                    // (about 0.71 units), and squared ball speed over 0.5. No move is issued that
                    // tick.
                    if (m_agent.IsLongPass && Vector3.SqrMagnitude(transform.position - BallController.Instance.FinalBallPosition) > 1.0f && Vector3.SqrMagnitude(transform.position - m_agent.TargetPosition) > 0.5f && BallController.Instance.Ball.velocity.sqrMagnitude > 0.5f)
                    {
                        // Do nothing.
                    }
                    else
                    {
                        m_agent.IsLongPass = false;

                        // Chaser and runner are projected onto the XZ plane; the calculator's
                        // interception results are read only after these four inputs are set.
                        m_calculator2D.ChaserPosition = new SVector2d(transform.position.x, transform.position.z);
                        m_calculator2D.ChaserSpeed = m_agent.MaxSpeed;
                        m_calculator2D.RunnerPosition = new SVector2d(BallController.Instance.CurrentBallPosition().x, BallController.Instance.CurrentBallPosition().z);
                        m_calculator2D.RunnerVelocity = new SVector2d(BallController.Instance.Ball.velocity.x, BallController.Instance.Ball.velocity.z);

                        SVector2d m_calculator2DRunnerVelocity = m_calculator2D.RunnerVelocity;
                        // A squared speed under 0.1 (speed under about 0.32) counts as a nearly
                        // still ball: the agent runs at MaxSpeed to the control offset around the
                        // ball's current XZ position.
                        if (m_calculator2DRunnerVelocity.LengthSquared < 0.1f)
                        {
                            Vector3 ballPosition = BallController.Instance.CurrentBallPositionXZ();
                            AIManager.Instance.InterceptionKickHelperGo.transform.position = ballPosition;
                            AIManager.Instance.InterceptionKickHelperGo.transform.rotation = transform.rotation;
                            AIManager.Instance.OffsetGO.transform.localPosition = SCValues.GetControlOffset(BallController.Instance.CurrentBallPosition().y, angleDot, Agent.BallControlMode.CHASING_BALL);

                            Vector3 finalPoint = AIManager.Instance.OffsetGO.transform.position;

                            m_agent.Move(finalPoint, BallController.Instance.Ball.transform, m_agent.MaxSpeed);

                            if (m_agent.AmITheChosenOne() && m_agent.CurrentAgentStatus != Agent.AgentStatus.CONTROLLING)
                            {
                                // Succeeds when the calculator's time to interception fits the
                                // CHASING_BALL control delay for the current ball height and
                                // angle; a non-chosen or controlling agent just keeps moving.
                                if (m_calculator2D.TimeToInterception <= SCValues.GetControlDelay(BallController.Instance.CurrentBallPosition().y, angleDot, Agent.BallControlMode.CHASING_BALL))
                                {
                                    m_agent.ShowLogMsg("BallControl");
                                    m_agent.BallControl(BallController.Instance.CurrentBallPosition().y, Agent.BallControlMode.CHASING_BALL);
                                    m_agent.IsLongPass = false;
                                    return TaskStatus.Success;
                                }
                            }
                        }
                        else if (m_calculator2D.InterceptionPossible)
                        {
                            m_agent.ShowLogMsg("m_calculator2D.TimeToInterception -> " + m_calculator2D.TimeToInterception);
                            // The 2D Y component maps to world Z, and the height is set to 0.
                            Vector3 vec3InterceptionPoint = new Vector3((float)m_calculator2D.InterceptionPoint.X, 0.0f, (float)m_calculator2D.InterceptionPoint.Y);
                            AIManager.Instance.InterceptionKickHelperGo.transform.position = vec3InterceptionPoint;
                            AIManager.Instance.InterceptionKickHelperGo.transform.rotation = transform.rotation;
                            AIManager.Instance.OffsetGO.transform.localPosition = SCValues.GetControlOffset(BallController.Instance.CurrentBallPosition().y, angleDot, Agent.BallControlMode.CHASING_BALL);
                            
                            Vector3 finalPoint = AIManager.Instance.OffsetGO.transform.position;

                            m_agent.Move(finalPoint, BallController.Instance.Ball.transform, (float)m_calculator2D.ChaserVelocity.Length);
                            
                            if (m_agent.AmITheChosenOne() && m_agent.CurrentAgentStatus != Agent.AgentStatus.CONTROLLING)
                            {                                
                                if (m_calculator2D.TimeToInterception <= SCValues.GetControlDelay(BallController.Instance.CurrentBallPosition().y, angleDot, Agent.BallControlMode.CHASING_BALL))
                                {
                                    m_agent.ShowLogMsg("BallControl");
                                    m_agent.IsLongPass = false;
                                    m_agent.BallControl(BallController.Instance.CurrentBallPosition().y, Agent.BallControlMode.CHASING_BALL);
                                    return TaskStatus.Success;
                                }
                            }
                        }
                        else
                        {
                            // No interception found: the agent runs straight at the ball's current
                            // position at full speed and keeps Running.
                            Debugger.Log("AGENT", "m_calculator2D.InterceptionPossible: false -> perseguimos la pelota.");
                            m_agent.Move(BallController.Instance.CurrentBallPosition(), BallController.Instance.Ball.transform, m_agent.MaxSpeed);
                        }
                    }

                }
                else if (m_agent.CheckTargetReached())
                {
                    // Ball not Free and target reached: the agent forces a stand tackle toward the
                    // ball's XZ position and marks the interception processed.
                    m_agent.ForceStandTackle();
                    m_agent.Move(BallController.Instance.CurrentBallPositionXZ(), BallController.Instance.Ball.transform, m_agent.MaxSpeed);
                    m_agent.InterceptionProcessed = true;
                    m_agent.IsLongPass = false;

                    return TaskStatus.Success;
                }
            }
            #endregion

            // Also reached by a normal chase that triggered nothing and by any other interception
            // mode.
            return TaskStatus.Running;
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Nueva intercepción calculada para el agente atacante.
        /// </summary>
        /// <param name="selectedPoint"></param>
        private void OnPostProcessPointChanged(BallController.BallPoint selectedPoint)
        {
            // Uses the same 25 threshold as the normal chase to choose between the ball's
            // transform and the point itself as Move's second argument.
            float storedInterceptPointAngle = Vector3.Angle(transform.position - BallController.Instance.PathStartPoint, selectedPoint.XZPoint - BallController.Instance.PathStartPoint);
            bool pointAtRightFromPath = storedInterceptPointAngle > 25.0f ? false : true;

            // Stored before moving, so the OnUpdate that called this already sees the new point.
            m_agent.StoreInterceptPoint(selectedPoint);

            if (pointAtRightFromPath && !m_agent.IsLongPass)
            {
                m_agent.Move(selectedPoint.XZPoint, BallController.Instance.Ball.transform, selectedPoint.SpeedToReach);
            }
            else
            {
                m_agent.Move(selectedPoint.XZPoint, selectedPoint.XZPoint, selectedPoint.SpeedToReach);
            }

            m_agent.SetDebugPoint(selectedPoint.Point);
            m_agent.CurrentInterceptionMode = Agent.InterceptionMode.CHASING_NORMAL;
            // Clearing the executed markers lets ThereIsActionPoint and ThereIsControlPoint treat
            // the current action and control points as not yet executed.
            m_agent.LastExecutedActionPoint = null;
            m_agent.LastExecutedControlPoint = null;
        }

        /// <summary>
        /// Los puntos de fin de ruta han sido guardados.
        /// Los podemos leer en un booleano.
        /// </summary>
        private void OnPostPathEndPointsCached(Vector3[] cachedPoints)
        {
            Debugger.Log("BALL", "OnPostPathEndPointsCached");

            // Unsubscribes on the first call, so one subscription from OnStart corrects at most
            // one stored point.
            m_ballPostBounce.OnPointsCachedCallback -= OnPostPathEndPointsCached;

            // Index 0 stays selected unless the stored point is a POST_PATH_END one, in which case
            // the nearest cached point is found. Example: a stored point 2.0 from entry 0 and 0.5
            // from entry 1 selects entry 1.
            int closestIndex = 0;
            // Skipped in CHASING_BALL mode or when no intercept point is stored.
            if (m_agent.CurrentInterceptionMode != Agent.InterceptionMode.CHASING_BALL && m_agent.StoredInterceptPoint.HasValue) // Al cambiar de velocidad de movimiento
            {
                if (m_agent.StoredInterceptPoint.Value.Type == BallController.BallPoint.PointType.POST_PATH_END)
                {
                    float minDist = float.MaxValue;

                    for (int i = 0; i < cachedPoints.Length; i++)
                    {
                        float dist;
                        dist = Vector3.Distance(m_agent.StoredInterceptPoint.Value.Point, cachedPoints[i]);

                        if (dist < minDist)
                        {
                            minDist = dist;
                            closestIndex = i;
                        }
                    }
                }

                Debugger.Log("BALL", "Seleccionamos punto " + cachedPoints[closestIndex] + " para setear altura de " + m_agent.StoredInterceptPoint.Value.Point);
                // BallPoint is a struct (it is held as a nullable), so newPoint is a copy and
                // takes effect only once stored back; only its height is replaced.
                BallController.BallPoint newPoint = m_agent.StoredInterceptPoint.Value;
                newPoint.Point.y = cachedPoints[closestIndex].y;

                m_agent.StoreInterceptPoint(newPoint);
            }            
        }

        /// <summary>
        /// Equipo atacante.
        /// Comprobamos si el otro perseguidor coincide en el target con el que optó al elegido.
        /// Si es así hacemos que elija otro punto.
        /// </summary>
        private void CheckOtherChaserPoint()
        {                   
            // Acts only for a non-attacker that is not the chosen one, once a chosen agent exists,
            // and at most once per run.
            if (!m_makingAPlayModeSet && !m_agent.IsAttacker && AIManager.Instance.TheChosenOne && !m_agent.AmITheChosenOne())
            {
                BallController.BallPoint? defenderInterceptPoint      = AIManager.Instance.DefenderInterceptPoint;                
                BallController.BallPoint? attackerInterceptPoint      = AIManager.Instance.AttackerInterceptPoint;

                if (defenderInterceptPoint != null && attackerInterceptPoint != null)
                {
                    // Equal indices mean the defender and the attacker target the same path point.
                    if (defenderInterceptPoint.Value.Index == attackerInterceptPoint.Value.Index)
                    {                        
                        // If no processed point needs more than MaxSpeed, goanaPoint stays this
                        // default value and is still stored and moved to.
                        BallController.BallPoint goanaPoint = new BallController.BallPoint();
                        foreach (BallController.BallPoint point in AIManager.Instance.DefenderProcessedPoints)
                        {
                            if (point.SpeedToReach > m_agent.MaxSpeed)
                            {
                                Debugger.Log("AGENT", "Defensor va ahora a un nuevo punto al cual no podrá controlar -> " + point);
                                goanaPoint = point;
                                break;
                            }                            
                        }
                        
                        // Whatever point was picked, its SpeedToReach is overwritten with the
                        // agent's MaxSpeed.
                        goanaPoint.SpeedToReach = m_agent.MaxSpeed;
                        m_agent.StoreInterceptPoint(goanaPoint);
                        m_agent.Move(goanaPoint.XZPoint, BallController.Instance.Ball.transform, m_agent.MaxSpeed);
                        m_makingAPlayModeSet = true;
                    }
                }
            }
        }
        #endregion
    }
}
