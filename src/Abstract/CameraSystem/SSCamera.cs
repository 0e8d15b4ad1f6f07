/*
 * Drives the main match camera. Each physics step, or each frame when time is nearly stopped, it
 * updates a sibling SSCameraTarget and then places the camera a zoom-scaled distance behind that
 * target. During shots it blends toward goal reference points, limits movement per axis with
 * masks, and eases pitch, height and field of view along curves. Mode methods (follow ball, follow
 * character, interaction, celebration, replay, autoplay) rewrite shared fields such as move masks,
 * blend factors, yaw and zoom, and start coroutines that tween those fields over real time. Replay
 * save and restore callbacks, subscribed in InitSetup, snapshot and reinstate that state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Telvano.SoccerCORE;
using Telvano.SS.AI;
using Telvano.SS.Ball;
using Telvano.TimeManagement;
using Telvano.RTween;
using BezierSolution;
using Telvano;
using Telvano.Debugging;

namespace Telvano.SS.CameraSystem
{
    /// <summary>
    /// Works as a singleton: Awake stores itself in the static field, so Instance returns whichever
    /// SSCamera woke most recently.
    /// </summary>
    public class SSCamera : MonoBehaviour
    {

        #region SETTINGS
        [Header("--Main Settings--")]
        public float BaseDistance = 4.4f;
        /// <summary>
        /// Bounds that SetZoom and UpdateToDefultZoom clamp zoom to. ConfigureActionPoint rewrites
        /// MinZoom from SCPublicParams depending on whether the action point allows a shot.
        /// </summary>
        public float MinZoom = 0.5f;
        public float MaxZoom = 1.25f;
        /// <summary>
        /// Camera pitch in degrees. DoUpdate eases it toward the PitchByDistance curve, and
        /// UpdateToDefultZoom eases it toward CAMERA_BASE_PITCH.
        /// </summary>
        public float BasePitch = 20;
        public float BaseYaw = 45;
        /// <summary>
        /// Field of view that the FovByPitch curve scales. The curve output is a multiplier, so a
        /// curve value of 1.1 gives 79.2 degrees with the default of 72.
        /// </summary>
        public float BaseFov = 72;
        /// <summary>
        /// Smoothing rate. Each DoUpdate closes updateFreq * Speed of the remaining gap to the goal
        /// position, e.g. 0.02 * 10 = 20% per step.
        /// </summary>
        public float Speed = 10;
        /// <summary>
        /// Per-axis weight between the camera's current position (0 freezes that axis) and the
        /// newly computed one (1 follows fully). Modes and coroutines lower single axes to slow or
        /// stop the camera.
        /// </summary>
        public Vector3 Camera_MoveMask = new Vector3(1, 1, 1);

        [Header("--Current Values--")]

        public float CurrentZoom = 1.0f;
        public float CurrentYaw = 1.0f;
        /// <summary>
        /// Recomputed every DoUpdate. Its stored value only matters for the first placement in
        /// InitSetup.
        /// </summary>
        public float CurrentDistance = 4.4f;
        /// <summary>
        /// Eased value that DoUpdate copies into the Camera's fieldOfView at the end of each step.
        /// </summary>
        public float CurrentFov = 72;

        [Header("--Input--")]

        public bool RecoverDefaultZoom = true;
        #endregion

        #region TARGET SETTINGS

        [Header("--Target Settings--")]

        public float SnapToTargetYawFactor = 1;
        public float Target_MovementSmoothTime = 0.2f;
        public float Target_LookAtSpeed = 20;
        /// <summary>
        /// Added to the followed object's position when InitSetup places the target. Also carried
        /// through replay save and restore.
        /// </summary>
        public Vector3 Target_GlobalOffset = Vector3.zero;
        /// <summary>
        /// Per-axis movement weight for the target, eased by the shot, stop and celebration code in
        /// the same way as Camera_MoveMask.
        /// </summary>
        public Vector3 Target_MoveMask = Vector3.one;

        #endregion

        /// <summary>
        /// Selects branches. GOAL turns on goal blending in DoUpdate, FOLLOW_CHARACTER turns on the
        /// running-backwards check, and OnChoosenOne reacts only in FOLLOW_BALL or
        /// FOLLOW_CHARACTER.
        /// </summary>
        public CameraMode CurrentMode;
        /// <summary>
        /// Height given to the target's y in InitSetup. While curves are on, it is eased toward
        /// HeightByDistance for the current zoom.
        /// </summary>
        public float Height;
        /// <summary>
        /// DoUpdate polls the zoom and yaw input components only while the matching flag is set and
        /// BlockInput is false. ConfigureActionPoint clears both flags and
        /// FinishedActionPointConfig restores them.
        /// </summary>
        public bool AllowZoomInput;
        public bool AllowYawInput;
        public bool BlockInput;

        [Header("--Blend Values--")]
        public float TargetPos_BlendFactor;
        /// <summary>
        /// In GOAL mode, 0 keeps the orbit position and 1 puts the camera on the goal reference
        /// point chosen in DoUpdate.
        /// </summary>
        public float CameraPos_BlendFactor;

        [Header("-- Blend References--")]
        public Transform GoalTargetRef;
        /// <summary>
        /// Far goal reference. DoUpdate shifts it by the midpoint x of the ball path, and
        /// SpecialShootCoroutine slides it between two fixed positions.
        /// </summary>
        public Transform FarGoalCameraRef;
        public Transform GoalCameraRef;

        [HideInInspector]
        public Transform Target = null;
        public Camera Camera { get { return m_camera; } }

        private Camera m_camera;

        /// <summary>
        /// Extra distance factor owned by UpdateToDefultZoom. It grows toward 1.33 while the chosen
        /// agent is off screen and returns toward 1 otherwise; mode switches reset it to 1.
        /// </summary>
        private float m_zoomMultiplier = 1.0f;

        /// <summary>
        /// Agent and action point last handled by ConfigureActionPoint, compared on the next call
        /// to skip repeating the same setup.
        /// </summary>
        private Agent m_lastAgentActionPoint = null;

        private ActionPoint m_lastActionPoint = null;

        /// <summary>
        /// Latest agent passed to OnChoosenOne. The running-backwards check and the off-screen
        /// zoom-out both read it.
        /// </summary>
        private Agent m_lastChoosenOne = null;

        private bool m_lastChosenDef = false;

        /// <summary>
        /// True from the start of ConfigureActionPoint until setZoomOverTime finishes. While it is
        /// set, FollowBallMode and FollowCharacterMode leave running yaw and zoom tweens alone.
        /// </summary>
        private bool m_applyingActionPoint = false;

        /// <summary>
        /// Attack agent with the smallest in-range angle found by IsThereAnyAttackAgent.
        /// </summary>
        private Transform m_correctedYawAgent = null;

        public float CorrectedYaw
        {
            get { return m_correctedYaw; }
            set { m_correctedYaw = value; }
        }

        /// <summary>
        /// Signed angle from the shot direction to that agent. CorrectYaw turns the camera by a
        /// distance-based fraction of it.
        /// </summary>
        private float m_correctedYaw = 0;

        /// <summary>
        /// Destination of the last timed SetYaw. It is also the yaw stored by OnSaveCameraState.
        /// </summary>
        private float m_targetYaw;

        #region TIMING


        /// <summary>
        /// DoUpdate sets it and LateUpdate clears it just before its own possible DoUpdate call, so
        /// its value depends on when in the frame it is read.
        /// </summary>
        public bool isUpdating = false;

        /// <summary>
        /// Seconds the chosen agent has kept a negative z velocity. Reset to 0 whenever that stops,
        /// and after each mask adjustment.
        /// </summary>
        private float timeRunningBackwards = 0;


        #endregion

        /// <summary>
        /// Zoom that timed tweens end on, always clamped to MinZoom..MaxZoom by SetZoom.
        /// </summary>
        private float m_targetZoom = 1.0f;

        /// <summary>
        /// Snapshot of camera settings kept for goal replays and for the celebration hard cut.
        /// </summary>
        private struct CameraState
        {
            public float BaseYaw;
            public float Yaw;
            public float Pitch;
            public float SnapToTargetYaw;
            public float Speed;
            public float CurrentZoom;
            public float Height;

            public float Target_MovementSmoothTime;
            public float Target_LookAtSpeed;
            public Vector3 CameraPosition;
            public Vector3 CameraMovementMask;

            public Vector3 Target_GlobalOffset;
            public Vector3 Target_MoveMask;

            public Quaternion CameraRotation;
        }
        private CameraState m_cameraSavedState;

        #region PUBLIC

        [Header("-- Others Cameras--")]
        public Camera CameraAutoplay1;
        public Camera TransitionCamera;
        public List<GameObject> m_replayCameras;
        /// <summary>
        /// Indices into m_replayCameras not yet shown since the last refill. Each replay removes
        /// one, so replays cycle through every camera before one repeats.
        /// </summary>
        public List<int> m_availableCameras;
        #endregion

        #region FADE

        public GameObject Fade;
        Image fadeRect;
        /// <summary>
        /// Each fade waits while the other flag is set, so a fade-in and a fade-out never animate
        /// the alpha at the same time.
        /// </summary>
        bool fadingOut = false;
        bool fadingIn = false;

        #endregion


        #region CLOSESHOOT


        /// <summary>
        /// Set by FollowBallMode for shots from near the goal. It makes DoUpdate blend toward
        /// GoalCameraRef instead of the far reference.
        /// </summary>
        bool m_IsCloseShoot = false;
        #endregion

        #region SPECIAL CAMERAS

        /// <summary>
        /// Gate for DoUpdate. Switching to another camera, fading out or turning off clears it;
        /// InitSetup sets it from its ready argument.
        /// </summary>
        public bool Initialized = false;
        #endregion

        /// <summary>
        /// Guards InitSetup so the replay callbacks are added only once even if InitSetup runs
        /// repeatedly.
        /// </summary>
        private bool m_suscribed = false;

        private static SSCamera instance;
        /// <summary>
        /// Length in seconds of the current camera step, written by LateUpdate and FixedUpdate. The
        /// tween coroutines also use it as their real-time wait between steps.
        /// </summary>
        public float updateFreq = 0;

        public static SSCamera Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Handle of the BallPathHalf coroutine, so CelebrationRoutine can stop it.
        /// </summary>
        Coroutine slomo;

        [HideInInspector]
        public SSCameraTarget CameraTarget;

        [HideInInspector]
        public SSCameraInputZoom CameraInputZoom;

        [HideInInspector]
        public SSCameraUserInput CameraInputYaw;

        Coroutine m_celebrationCoroutine;
        Coroutine m_zoomCoroutine;
        Coroutine m_yawCoroutine;
        Coroutine m_blendCoroutine;
        /// <summary>
        /// Squared ball-to-agent distance written during IsThereAnyAttackAgent's scan and read by
        /// CorrectYaw.
        /// </summary>
        private float m_correctedAgentSqrDist = 0;


        #region UNITY

        /// <summary>
        /// Resolves the sibling SSCameraTarget by name under the parent, plus the input and Camera
        /// components on this object. Fade must already be assigned because its Image is read here.
        /// </summary>
        void Awake()
        {
            instance = this;
            m_suscribed = false;

            CameraTarget = transform.parent.Find("SSCameraTarget").GetComponent<SSCameraTarget>();

            CameraInputZoom = GetComponent<SSCameraInputZoom>();
            CameraInputYaw = GetComponent<SSCameraUserInput>();
            CameraTarget.TargetB = new List<Transform> { };

            m_camera = GetComponent<Camera>();
            fadeRect = Fade.transform.GetComponent<Image>();

        }
        void Start()
        {
            // Base distance and initial step length come from the shared params, replacing the
            // inspector values.
            BaseDistance = SCPublicParams.Instance.CAMERA_BASE_DISTANCE;
            updateFreq = SCPublicParams.Instance.FIXED_DELTA;
            m_replayCameras = new List<GameObject>();
            m_availableCameras = new List<int>();
            // Every direct child of GoalReplayCameras becomes a replay camera, and the available
            // pool starts with all of their indices.
            foreach (Transform c in transform.parent.Find("GoalReplayCameras").transform)
            {
                m_replayCameras.Add(c.gameObject);
            }
            for (int i = 0; i < m_replayCameras.Count; i++)
            {
                m_availableCameras.Add(i);
            }
            // The rewind-effect quad starts hidden. AnimRewindFX shows it and stopRewindFX hides
            // it again.
            FXQuad = transform.Find("Quad").gameObject;
            FXQuad.SetActive(false);
        }


        private void OnDestroy()
        {
            Debugger.Log("CAMERA", "OnDestroy");
            // Removes the replay callbacks that InitSetup added.
            ReplayMNG.Instance.OnSaveStateAllCallback -= OnSaveCameraState;
            ReplayMNG.Instance.OnRestoreStateAllCallback -= OnRestoreCameraState;
        }

        #endregion

        #region MODES

        #region TRAINING
        public void TrainingMode()
        {

        }
        #endregion

        /// <summary>
        /// Resets the camera to a known pose behind camTarget, or behind the target already set
        /// when camTarget is null. It then optionally aims at the agent's saved next action point
        /// and subscribes to replay state callbacks.
        /// </summary>
        public void InitSetup(Transform camTarget = null, Agent agent = null, bool ready = true)
        {

            Debugger.Log("CAMERA", "Init camera setup:");



            m_camera.enabled = true;
            CameraAutoplay1.gameObject.SetActive(false);
            CameraTarget.OnInit();

            CameraPos_BlendFactor = 0;
            TargetPos_BlendFactor = 0;
            Target_MoveMask = Vector3.one;
            Camera_MoveMask = Vector3.one;

            // Zoom and the zoom target both start at 1, so no earlier tween destination carries
            // over.
            CurrentZoom = m_targetZoom = 1;
            Height = SCPublicParams.Instance.CAMERA_BASE_HEIGHT;
            BasePitch = SCPublicParams.Instance.CAMERA_BASE_PITCH;

            float timeToPoint = 0.33f;

            UseCurves = true;

            if (camTarget)
            {
                CameraTarget.Target = camTarget;
            }
            // The target is placed at the followed object plus offset, but at height Height rather
            // than the object's own height.
            Vector3 targetPos = CameraTarget.Target.transform.position + Target_GlobalOffset;
            targetPos.y = Height;

            CameraTarget.transform.position = targetPos;
            Debugger.Log("CAMERA", "\tCamera Target Pos: " + targetPos.ToString());
            // Yaw is taken from the followed object's heading. Only pitch is put on the target's
            // rotation just below.
            BaseYaw = CurrentYaw = CameraTarget.Target.transform.rotation.eulerAngles.y;
            Quaternion offsetRotation = Quaternion.Euler(BasePitch, 0, 0);

            CameraTarget.transform.rotation = offsetRotation;
            Debugger.Log("CAMERA", "\tCamera Target Rot: " + offsetRotation.eulerAngles.ToString());
            // With pitch only, the target's local back axis points up and behind. At pitch 20 and
            // distance 4.4, the camera sits about 1.5 above and 4.13 behind the target.
            Vector3 pos = CameraTarget.transform.position + CameraTarget.transform.TransformDirection(Vector3.back * CurrentDistance);

            transform.position = pos;
            Debug.DrawLine(CameraTarget.transform.position, pos, new Color(1.0f, 0, 0), 100.0f);
            transform.LookAt(CameraTarget.transform.position);

            Debugger.Log("CAMERA", "\tCamera Pos: " + pos.ToString());
            Debugger.Log("CAMERA", "\tCamera Rot: " + transform.rotation.eulerAngles.ToString());

            Initialized = ready;
            CameraTarget.TargetB = new List<Transform> { };

            if (agent != null && agent.SavedNextPoint != null)
            {
                // Time for the agent to reach its saved point at top speed. For example, 6 m at 4
                // m/s gives 1.5 s, and 1.4 s is passed on below.
                timeToPoint = Vector3.Distance(agent.transform.position, agent.SavedNextPoint.ClosestPointOnBounds) / agent.MaxSpeed;
                ActionPoint actionPoint = agent.SavedNextPoint.NextPointCollider.GetComponent<ActionPoint>();
                if (actionPoint != null)
                {
                    // first = true makes a shot-allowing point apply its zoom at once instead of
                    // tweening it.
                    ConfigureActionPoint(actionPoint, agent, agent.SavedNextPoint.ClosestPointOnBounds, timeToPoint - 0.1f, false, true, true);
                }
            }
            Debugger.Log("CAMERA", "Suscripción");
            if (!m_suscribed)
            {
                m_suscribed = true;
                ReplayMNG.Instance.OnSaveStateAllCallback += OnSaveCameraState;
                ReplayMNG.Instance.OnRestoreStateAllCallback += OnRestoreCameraState;
            }

        }

        public void GoalReplayMode(bool on)
        {
            if (on)
            {
                StartCoroutine(SetReplayCam());
            }
            else
            {

                foreach (GameObject go in m_replayCameras)
                    go.SetActive(false);
                m_availableCameras = new List<int>();
                for (int i = 0; i < m_replayCameras.Count; i++)
                {
                    m_availableCameras.Add(i);
                }
            }
        }

        IEnumerator SetReplayCam()
        {
            yield return null;
            yield return null;
            Initialized = false;
            m_camera.enabled = false;
            foreach (GameObject go in m_replayCameras)
                go.SetActive(false);

            // Random.Range with ints excludes the upper bound, so the pick is always a current
            // pool entry. With an empty pool it returns 0, the check fails, and the else branch
            // refills the pool and uses index 0.
            int index = UnityEngine.Random.Range(0, m_availableCameras.Count);
            if (index >= 0 && index < m_availableCameras.Count)
            {
                m_replayCameras[m_availableCameras[index]].SetActive(true);
                m_replayCameras[m_availableCameras[index]].GetComponent<Camera>().enabled = true;
                m_availableCameras.RemoveAt(index);
            }
            else
            {
                Debugger.Log("CAMERA", "Goal Replay camera logic fail, whats going on?");
                Debugger.Log("CAMERA", "index: " + index.ToString() + " | avaibleCameras: " + m_availableCameras.Count.ToString() + " | replayCameras " + m_replayCameras.Count.ToString());
                m_availableCameras = new List<int>();
                for (int i = 0; i < m_replayCameras.Count; i++)
                {
                    m_availableCameras.Add(i);
                }
                m_replayCameras[m_availableCameras[index]].SetActive(true);
                m_availableCameras.RemoveAt(index);
            }
        }

        /// <summary>
        /// Hands off to the autoplay camera, which follows the ball, and stops DoUpdate by clearing
        /// Initialized.
        /// </summary>
        public void AutoplayMode()
        {
            Initialized = false;
            m_camera.enabled = false;
            CameraAutoplay1.gameObject.SetActive(true);
            CameraAutoplay1.GetComponent<Camera>().enabled = true;
            CameraAutoplay1.GetComponent<FollowTarget>().Init(BallController.Instance.Ball.transform);
        }

        /// <summary>
        /// Turning on disables this camera and activates the given one. Turning off only
        /// deactivates the given camera and does not re-enable this one.
        /// </summary>
        public void HardCutTo(Camera camera, bool on)
        {
            if (on)
            {
                Initialized = false;
                m_camera.enabled = false;
                camera.gameObject.SetActive(true);
            }
            else
            {
                camera.gameObject.SetActive(false);
            }
        }

        

        #endregion

        #region ANIMATIONS


        public void TurnOff()
        {
            Initialized = false;
            m_camera.enabled = false;
            CameraAutoplay1.enabled = false;

            foreach (GameObject go in m_replayCameras)
                go.GetComponent<Camera>().enabled = false;
        }



        #region FADE
        /// <summary>
        /// Clearing Initialized stops DoUpdate while the screen darkens. A time of zero or less
        /// sets full opacity immediately.
        /// </summary>
        public void FadeOut(float time = 1, float delay = 0)
        {
            Initialized = false;
            if (time > 0)
            {
                StartCoroutine(fadeOut(time, delay));
            }
            else
            {
                Color c = fadeRect.color;
                c.a = 1;
                fadeRect.color = c;
            }
        }
        public void FadeIn(float time = 1, float delay = 0)
        {
            if (time > 0)
            {
                StartCoroutine(fadeIn(time, delay));
            }
            else
            {
                Color c = fadeRect.color;
                c.a = 0;
                fadeRect.color = c;
            }
        }

        /// <summary>
        /// Runs in real time, so it is unaffected by time scale. The fade lasts 1.1 times the
        /// requested time; for example, time 1 gives 1.1 s.
        /// </summary>
        IEnumerator fadeOut(float time = 1, float delay = 0)
        {

            Debugger.Log("CAMERA", "Begin fadeOut");

            yield return new WaitForSecondsRealtime(delay);

            Color color = fadeRect.color;
            float from = color.a;
            float to = 1;
            float t = 0;
            float t2 = 0;
            // The start time is taken before the wait on fadingIn, so time spent waiting counts
            // toward this fade's progress.
            float startTime = Time.unscaledTime;
            float time2 = time * 1.1f;
            while (fadingIn)
            {
                yield return new WaitForSecondsRealtime(updateFreq);
            }
            while (t2 < 1)
            {
                fadingOut = true;
                // The alpha starts 0.1 below its current value. LerpAngle acts like Lerp here
                // because the alpha values are far less than 180 apart.
                color.a = Mathf.LerpAngle(from - 0.1f, to, RMath.EasingInOut_Sin(t2));
                fadeRect.color = color;
                t = (Time.unscaledTime - startTime) / time;
                t2 = (Time.unscaledTime - startTime) / time2;
                // An update frequency of 1 s or more ends the loop after one step instead of
                // waiting.
                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }
                else
                {
                    t2 = 1;
                }
            }
            fadingOut = false;
            Debugger.Log("CAMERA", "End fadeOut");
        }

        IEnumerator fadeIn(float time = 1, float delay = 0)
        {

            Debugger.Log("CAMERA", "Begin fadeIn");
            yield return new WaitForSecondsRealtime(delay);
            Color color = fadeRect.color;
            float t = 0;
            float startTime = Time.unscaledTime;
            float from = color.a;
            float to = 0;
            while (fadingOut)
            {
                yield return new WaitForSecondsRealtime(updateFreq);
            }
            // Unlike fadeOut, this fade uses the requested time as is, and after the loop it sets
            // the alpha exactly to 0.
            while (t < 1)
            {
                fadingIn = true;
                color.a = Mathf.LerpAngle(from, to, RMath.EasingInOut_Sin(t));
                fadeRect.color = color;
                t = (Time.unscaledTime - startTime) / time;
                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }
                else
                {
                    t = 1;
                }
            }
            fadingIn = false;
            color.a = to;
            fadeRect.color = color;
            Debugger.Log("CAMERA", "End fadeIn");
        }
        #endregion

        /*STOPS CAMERA CONTROL FOR A TIME*/
        public void StopSmoothly(float time = 0.5f, float delay = 0)
        {
            StartCoroutine(stopSmoothly(time, delay));
        }

        /// <summary>
        /// Eases both move masks from their current values to zero over time real seconds, freezing
        /// camera and target movement until a mode sets the masks again.
        /// </summary>
        IEnumerator stopSmoothly(float time, float delay)
        {
            float t = 0;
            float startTime = Time.unscaledTime;
            Vector3 from1 = Camera_MoveMask;
            Vector3 from2 = Target_MoveMask;
            while (t < 1)
            {
                Camera_MoveMask = Vector3.Lerp(from1, Vector3.zero, RMath.EasingInOut_Sin(t));
                Target_MoveMask = Vector3.Lerp(from2, Vector3.zero, RMath.EasingInOut_Sin(t));
                t = (Time.unscaledTime - startTime) / time;

                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }
            }
        }
        #endregion

        #region UPDATE_LOGIC

        /// <summary>
        /// One camera step. It handles zoom input or default recovery, checks for a
        /// backward-running attacker, computes distance and the goal position, applies the axis
        /// masks and smoothing, aims at the target, and eases the curves.
        /// </summary>
        void DoUpdate()
        {

            if (Initialized)
            {
                isUpdating = true;
                if (AllowZoomInput && !BlockInput)
                {
                    CameraInputZoom.DoUpdate();
                }
                else
                {
                    if (RecoverDefaultZoom)
                    {
                        UpdateToDefultZoom();
                    }
                }
                // Applies only to a non-defensive chosen agent in FOLLOW_CHARACTER mode. Running
                // toward negative z for more than 0.5 s lowers the z movement of both camera and
                // target.
                if (m_lastChoosenOne && CurrentMode == CameraMode.FOLLOW_CHARACTER && m_lastChoosenOne.AgentType != SCTypes.AgentType.Defensa)
                {
                    Vector3 vel = m_lastChoosenOne.RigidBody.velocity;
                    timeRunningBackwards += updateFreq;
                    if (vel.z < 0)
                    {
                        if (timeRunningBackwards > 0.5f)
                        {
                            float dist = DistanceToMargin(CameraTarget.Target, new Vector2(0.1f, 0.1f));
                            // A distance of 0 from the viewport margin gives mask 1, and 0.3 or
                            // more gives 0. For example, 0.1 gives 1 - 0.333 = 0.667.
                            Target_MoveMask.z = Camera_MoveMask.z = Mathf.Lerp(1, 0, Mathf.Clamp01(dist / 0.3f));
                            timeRunningBackwards = 0;
                        }
                    }
                    else
                    {
                        timeRunningBackwards = 0;
                    }
                }
                if (AllowYawInput && !BlockInput)
                {
                    CameraInputYaw.DoUpdate();
                }


                // Example: 4.4 * 1 * 1 * 1.33 puts the camera about 5.85 from the target while the
                // chosen agent is off screen.
                CurrentDistance = BaseDistance * CurrentZoom * ZoomMultiplier * m_zoomMultiplier;



                Vector3 finalPos = Vector3.zero;
                finalPos = CameraTarget.transform.position + CameraTarget.transform.TransformDirection(Vector3.back * CurrentDistance);

                if (CurrentMode == CameraMode.GOAL)
                {

                    Vector3 xFarCameraPos;
                    // Midpoint x of the ball's path. Shifting the far reference by it keeps the
                    // goal view centred between shot start and end.
                    float midBoardX = (BallController.Instance.PathEndPoint.x + BallController.Instance.PathStartPoint.x) * 0.5f;



                    if (!m_IsCloseShoot)
                    {
                        xFarCameraPos = FarGoalCameraRef.position + new Vector3(midBoardX, 0, 0);
                    }
                    else
                    {
                        xFarCameraPos = GoalCameraRef.position;
                    }



                    // Blend factor 0 keeps the orbit position and 1 puts the camera on the goal
                    // reference point.
                    finalPos = Vector3.Lerp(finalPos, xFarCameraPos, CameraPos_BlendFactor);
                }

                // Each axis keeps the current coordinate when its mask is 0 and takes the computed
                // one when it is 1. For example, mask 0.5 moves halfway before smoothing.
                finalPos.x = Mathf.Lerp(transform.position.x, finalPos.x, Camera_MoveMask.x);
                finalPos.y = Mathf.Lerp(transform.position.y, finalPos.y, Camera_MoveMask.y);
                finalPos.z = Mathf.Lerp(transform.position.z, finalPos.z, Camera_MoveMask.z);




                // Exponential smoothing: each step closes updateFreq * Speed of the gap. With 0.02
                // and 10 that is 20% per step.
                transform.position = Vector3.Lerp(transform.position, finalPos, updateFreq * Speed);
                transform.LookAt(CameraTarget.transform.position);

                // Curves are turned off during shots and celebrations so the field of view and
                // pitch set by those coroutines are not overridden.
                if (UseCurves)
                {
                    if (CameraInputZoom.PitchByDistance != null && PitchByDistance)
                    {
                        // Pitch and height are also written into the saved state, so a replay
                        // restore resumes from the latest curve values.
                        BasePitch = Mathf.Lerp(BasePitch, CameraInputZoom.PitchByDistance.Evaluate(CurrentZoom * ZoomMultiplier), updateFreq * 6);
                        m_cameraSavedState.Pitch = BasePitch;
                    }

                    if (CameraInputZoom.HeightByDistance != null && HeightByDistance)
                    {
                        Height = Mathf.Lerp(Height, CameraInputZoom.HeightByDistance.Evaluate(CurrentZoom * ZoomMultiplier), updateFreq * 6);
                        m_cameraSavedState.Height = Height;
                    }

                    if (CameraInputZoom.FovByPitch != null && FovByPitch)
                    {
                        // The curve uses the already updated pitch, so FOV follows pitch, which
                        // follows zoom.
                        CurrentFov = Mathf.Lerp(CurrentFov, BaseFov * CameraInputZoom.FovByPitch.Evaluate(BasePitch), updateFreq * 4);
                    }
                }
                m_camera.fieldOfView = CurrentFov;

            }
        }

        /// <summary>
        /// Drives the camera per frame with unscaled time when time scale is at or below 0.075. At
        /// such low time scales FixedUpdate runs rarely, so per-frame updates keep the camera
        /// moving smoothly.
        /// </summary>
        void LateUpdate()
        {
            updateFreq = Time.unscaledDeltaTime;
            isUpdating = false;
            // While ReplayMNG reports Playing, neither update path moves the camera.
            if (!ReplayMNG.Instance.Playing)
            {
                if (Time.timeScale <= 0.075f)

                {

                    CameraTarget.DoUpdate();

                    DoUpdate();


                }
            }
        }

        /// <summary>
        /// Drives the camera at physics rate when time scale is at or above 0.075. At exactly 0.075
        /// both this and LateUpdate run an update.
        /// </summary>
        void FixedUpdate()
        {
            updateFreq = Time.fixedDeltaTime;
            if (!ReplayMNG.Instance.Playing)
            {
                if (Time.timeScale >= 0.075f)
                {
                    updateFreq = Time.fixedDeltaTime;

                    // The target is updated before the camera because DoUpdate reads the target's
                    // position and rotation.
                    CameraTarget.DoUpdate();

                    DoUpdate();

                }
            }
        }

        
        #endregion

        #region FIGHT_MINIGAME_MODE
        public void FightMinigameMode(float duration, float timeToCP, bool isTutorial)
        {
            // The non-tutorial path runs in real time and also drives the slow-motion transition.
            // The tutorial path uses scaled time instead.
            if (!isTutorial)
            {
                StartCoroutine(fightMinigameMode(duration));
                StartCoroutine(fightMinigameStartTimeTransition(timeToCP));
            }
            else
            {
                StartCoroutine(fightMinigameModeTutorial(duration));
            }
        }
        /// <summary>
        /// Zooms in to 0.6 of distance over half the duration, holds for 1 s, and zooms back out
        /// over the other half. For example, duration 4 gives 2 + 1 + 2 = 5 s. FovByPitch is off
        /// meanwhile.
        /// </summary>
        IEnumerator fightMinigameMode(float duration)
        {

            float t = 0;
            float startTime = Time.unscaledTime;
            while (t < 1)
            {
                Instance.FovByPitch = false;
                Instance.ZoomMultiplier = Mathf.Lerp(1.0f, 0.6f, RMath.EasingInOut_Sin(t));
                t = (Time.unscaledTime - startTime) / (duration * 0.5f);
                // Yielding any plain object waits one frame.
                yield return 1;
            }

            t = 0;
            yield return new WaitForSecondsRealtime(1.0f);

            startTime = Time.unscaledTime;
            while (t < 1)
            {
                float heigth = Instance.Height;
                Instance.ZoomMultiplier = Mathf.Lerp(0.6f, 1.0f, RMath.EasingInOut_Sin(t));

                t = (Time.unscaledTime - startTime) / (duration * 0.5f);
                yield return 1;
            }

            Instance.FovByPitch = true;
        }

        IEnumerator fightMinigameModeTutorial(float duration)
        {

            float t = 0;
            float startTime = Time.time;
            while (t < 1)
            {
                Instance.FovByPitch = false;
                Instance.ZoomMultiplier = Mathf.Lerp(1.0f, 0.6f, RMath.EasingInOut_Sin(t));
                t = (Time.time - startTime) / (duration * 0.5f);
                yield return 1;
            }

            t = 0;
            yield return new WaitForSeconds(1.0f);

            startTime = Time.time;
            while (t < 1)
            {
                float heigth = Instance.Height;
                Instance.ZoomMultiplier = Mathf.Lerp(0.6f, 1.0f, RMath.EasingInOut_Sin(t));

                t = (Time.time - startTime) / (duration * 0.5f);
                yield return 1;
            }

            Instance.FovByPitch = true;
        }

        IEnumerator fightMinigameStartTimeTransition(float initialDelay)
        {

            float time1 = initialDelay;

            // Slows time, waits twice the initial delay in real time, then calls Slomo with 1 and
            // 1.
            TimeScaleHelper.Instance.Slomo(0.5f, time1);

            yield return new WaitForSecondsRealtime(time1 * 2);

            TimeScaleHelper.Instance.Slomo(1, 1);
        }

        #endregion

        #region FOLLOW_BALL_MODE

        public float ZoomMultiplier = 1;
        public bool UseCurves = true;
        public bool PitchByDistance = true;
        public bool HeightByDistance = true;
        public bool FovByPitch = true;
        public bool StopOnBallCollision = true;
        float zoomBeforeBlend = 1.0f;
        bool blendingTarget = false;
        /// <summary>
        /// A shot counts as close when the ball is beyond z 30 and within 15 of the centre in x.
        /// For example, a ball at (10, 32) is close and (20, 32) is not.
        /// </summary>
        bool IsCloseShoot()
        {
            Vector3 ballPos = BallController.Instance.CurrentBallPositionXZ();

            if (ballPos.z > 30)
            {
                if (Mathf.Abs(BallController.Instance.CurrentBallPositionXZ().x) < 15)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Start and end positions that SpecialShootCoroutine slides FarGoalCameraRef between,
        /// moving it 3 units along z.
        /// </summary>
        Vector3 m_goalCameraInitPos = new Vector3(0, 2.25f, 34);
        Vector3 m_goalCameraEndPos = new Vector3(0, 2.25f, 31);
        /// <summary>
        /// Makes the ball the camera target. A shot switches to GOAL mode with a goal-framing
        /// coroutine. Otherwise the camera follows normally, freezing when the ball is headed out
        /// or the shot is bad.
        /// </summary>
        public void FollowBallMode(bool shoot = false, bool specialShoot = false, bool badShoot = false)
        {
            CurrentMode = CameraMode.FOLLOW_BALL;
            TargetPos_BlendFactor = 0;
            AllowYawInput = AllowZoomInput = false;
            RecoverDefaultZoom = true;

            Debugger.Log("CAMERA", "FollowBallMode, shoot? " + shoot + ",  specialShoot? " + specialShoot);

            // While an action point is being applied, its yaw and zoom tweens are left running.
            if (!m_applyingActionPoint)
            {
                StopAnimCoroutines();
            }

            CameraTarget.Target = BallController.Instance.Ball.transform;
            m_zoomMultiplier = 1;

            m_IsCloseShoot = false;
            if (shoot)
            {
                CameraPos_BlendFactor = 0;
                RecoverDefaultZoom = false;
                CurrentMode = CameraMode.GOAL;


                Camera_MoveMask = new Vector3(0.5f, 0.5f, 0.9f);
                Target_MoveMask = new Vector3(0.5f, 0.6f, 0.7f);

                // In GOAL mode the goal reference is the secondary target.
                CameraTarget.TargetB.Clear();
                CameraTarget.TargetB.Add(GoalTargetRef);

                if (!IsCloseShoot())
                {
                    StartCoroutine(SpecialShootCoroutine(specialShoot));

                    // The handle is kept so CelebrationRoutine can stop the half-path call.
                    slomo = StartCoroutine(BallPathHalf());
                }
                else
                {
                    m_IsCloseShoot = true;
                    Camera_MoveMask = new Vector3(0.25f, 0.5f, 0.75f);
                    Target_MoveMask = new Vector3(0.5f, 0.5f, 0.25f);
                    // Adds GoalTargetRef a second time, so the list holds it twice for close
                    // shots.
                    CameraTarget.TargetB.Add(GoalTargetRef);

                    StartCoroutine(CloseShootCorountine());
                }
            }
            else
            {

                if (!m_applyingActionPoint)
                {
                    RecoverDefaultZoom = true;
                }

                Camera_MoveMask = Target_MoveMask = Vector3.one;


                // Checks where the ball path ends, flattened to the ground.
                Vector3 nextPoint = BallController.Instance.PathEndPoint;
                nextPoint.y = 0;
                bool isInside = AIManager.Instance.IsPointInsideField(nextPoint);
                // When the path ends outside the field or the shot is bad, the camera freezes
                // unless an attacker is chasing who can still control the ball.
                if (!isInside || badShoot)
                {
                    if (AIManager.Instance.ChasingAttacker != null)
                    {
                        if (AIManager.Instance.ChasingAttacker.ImpossibleControl)
                        {
                            Camera_MoveMask = Vector3.zero;
                        }
                    }
                    else
                    {
                        Camera_MoveMask = Vector3.zero;
                    }
                    if (badShoot)
                    {
                        // A bad shot ends with a small creep instead of a full freeze: 1% of the
                        // gap in x and 2.5% in z each step, with y fixed.
                        Camera_MoveMask = new Vector3(0.01f, 0, 0.025f);
                    }
                }
            }
            // Yaw snapping is off after any call. For far shots, SpecialShootCoroutine raises it
            // to 1 later.
            SnapToTargetYawFactor = 0;
        }

        System.Collections.IEnumerator BallPathHalf()
        {
            // Uses scaled time, unlike the camera tweens, so it tracks the ball's path in game
            // time.
            yield return new WaitForSeconds(BallController.Instance.PathDuration / 2);
            BallController.Instance.OnPathHalf(false);
        }

        /// <summary>
        /// Over 1.2 times the path duration, both blend factors rise together from 0 toward 1. The
        /// loop ends at 98% without snapping to the final value.
        /// </summary>
        IEnumerator CloseShootCorountine()
        {
            yield return 1;
            float time = BallController.Instance.PathDuration * 1.2f;

            float toCameraBlend = 1;
            float fromTargetBlend = 0;

            float startTime = Time.unscaledTime;
            float t = 0;
            while (t < 0.98f)
            {
                TargetPos_BlendFactor = Mathf.Lerp(0, 1, RMath.EasingInOut_Sin(t));

                CameraPos_BlendFactor = Mathf.Lerp(fromTargetBlend, toCameraBlend, RMath.EasingInOut_Sin(t));

                t = (Time.unscaledTime - startTime) / time;
                yield return new WaitForSecondsRealtime(updateFreq);

            }
        }

        /// <summary>
        /// Waits 0.66 s real time, then eases target and camera blends toward the goal while
        /// widening FOV to 80. Afterwards it slides the far goal reference and fades the target
        /// mask out. Non-special shots run faster and shorter.
        /// </summary>
        IEnumerator SpecialShootCoroutine(bool specialShoot)
        {
            yield return new WaitForSecondsRealtime(0.66f);

            float time = BallController.Instance.PathDuration;

            float time2 = time * 1.1f;

            time = time2;

            float t = 0;
            float t2 = 0;

            float speed = 2;

            float toTargetBlend = 0.825f;
            float toCameraBlend = 0.8f;

            float fromTargetBlend = 0;

            Vector3 toTargetMask = new Vector3(0.25f, 0.6f, 0.7f);

            // Example for a 1.5 s path: a special shot uses 1.65 s for both blends. A normal shot
            // uses 0.55 s for the camera blend and 0.275 s for the target blend, which starts at
            // 0.33.
            if (!specialShoot)
            {
                time2 = time2 / 3f;

                time = time / 6;

                fromTargetBlend = 0.33f;

                speed = 4;

                toTargetBlend = 0.8f;

                // A normal shot halves the current masks at once and eases the target's z mask to
                // 0, so the target stops moving forward.
                Target_MoveMask *= 0.5f;
                Camera_MoveMask *= 0.5f;

                toTargetMask.z = 0;
            }

            SnapToTargetYawFactor = 1;
            CameraPos_BlendFactor = 0;
            // Curves are disabled so DoUpdate does not pull the FOV back from 80.
            UseCurves = false;
            float startTime = Time.unscaledTime;

            while (t2 < 0.98f)
            {
                if (t < 0.98f)
                {
                    TargetPos_BlendFactor = Mathf.Lerp(fromTargetBlend, toTargetBlend, RMath.EasingInOut_Sin(t));
                }
                CameraPos_BlendFactor = Mathf.Lerp(0, toCameraBlend, RMath.EasingInOut_Sin(t2));

                // Exponential approach: each step closes updateFreq * speed of the gap, not a
                // fixed-time ease.
                CurrentFov = Mathf.Lerp(CurrentFov, 80, updateFreq * speed);

                if (!specialShoot)
                {
                    CurrentZoom = Mathf.Lerp(CurrentZoom, 0.9f, updateFreq * speed);
                }

                // Lerping from the current mask each step converges on the goal mask at half the
                // FOV rate.
                Target_MoveMask = Vector3.Lerp(Target_MoveMask, toTargetMask, updateFreq * (speed * 0.5f));

                t = (Time.unscaledTime - startTime) / time;
                t2 = (Time.unscaledTime - startTime) / time2;

                yield return new WaitForSecondsRealtime(updateFreq);

            }
            // Second phase: snapping ends, and over 1 s (0.33 s for normal shots) the target mask
            // decays to zero while zoom drifts back toward 1.
            SnapToTargetYawFactor = 0;

            t = 0;

            time = 1;
            startTime = Time.unscaledTime;

            if (!specialShoot)
            {
                time = 0.33f;
            }

            while (t < 0.98f)
            {
                // Each step lerps from the current mask with a growing eased factor, so the mask
                // reaches near zero before t does.
                Target_MoveMask = Vector3.Lerp(Target_MoveMask, Vector3.zero, RMath.EasingOut_Sin(t));
                CurrentZoom = Mathf.Lerp(CurrentZoom, 1, updateFreq * 2);

                FarGoalCameraRef.transform.position = Vector3.Lerp(m_goalCameraInitPos, m_goalCameraEndPos, RMath.EasingInOut_Sin(t));


                t = (Time.unscaledTime - startTime) / time;

                yield return new WaitForSecondsRealtime(updateFreq);
            }
        }

        #endregion

        #region FOLLOW_CHARACTER_MODE

        /// <summary>
        /// Follows an agent as the secondary target. Attackers get full movement and a blend of the
        /// target toward the agent. Defenders freeze the camera, drop the secondary target and stop
        /// zoom recovery.
        /// </summary>
        public void FollowCharacterMode(Transform agent, bool defense = false, float snapToTargetYaw = 0, bool recoverDefaultZoom = true)
        {
            CurrentMode = CameraMode.FOLLOW_CHARACTER;
            AllowYawInput = AllowZoomInput = false;
            Debugger.Log("CAMERA", "FollowCharacterMode,  ");
            if (!m_applyingActionPoint)
            {
                StopAnimCoroutines();
            }
            if (CameraTarget.TargetB == null)
            {
                CameraTarget.TargetB = new List<Transform> { };
            }
            CameraTarget.TargetB.Clear();
            CameraTarget.TargetB.Add(agent);

            if (!defense)
            {
                Camera_MoveMask = Target_MoveMask = Vector3.one;
                SnapToTargetYawFactor = snapToTargetYaw;
                // The blend restarts only if it is not already nearly complete, easing from the
                // current value to 1 over 0.5 s.
                if (TargetPos_BlendFactor < 0.9f)
                {
                    StopHandle(ref m_blendCoroutine);
                    m_blendCoroutine = StartCoroutine(Lerp_TargetPosBlend(TargetPos_BlendFactor, 1, 0.5f));
                }
                RecoverDefaultZoom = recoverDefaultZoom;
            }
            else
            {
                StopHandle(ref m_blendCoroutine);
                TargetPos_BlendFactor = 0;

                // Clears the list, removing the agent just added, so a defender is never framed as
                // a secondary target.
                if (CameraTarget.TargetB != null)
                {
                    CameraTarget.TargetB.Clear();
                }
                Target_MoveMask = Camera_MoveMask = Vector3.zero;
                SnapToTargetYawFactor = snapToTargetYaw;
                RecoverDefaultZoom = false;
            }
        }
        #endregion

        #region FOLLOW_TRAINING

        /// <summary>
        /// Aims the camera at the action point closest to the ball, looking from the ball's
        /// position, over 1 s. User input stays off afterwards.
        /// </summary>
        public void FollowTraining(Agent agent)
        {

            Vector3 ballPos = BallController.Instance.CurrentBallPosition();
            Vector3? agentNextPoint = ballPos;

            NextPointData closestPoint = ActionsManager.Instance.FindClosestActionPoint(ballPos);
            if (closestPoint != null)
            {
                ActionPoint actionPoint = closestPoint.NextPointCollider.GetComponent<ActionPoint>();
                if (actionPoint != null)
                {
                    Debugger.Log("CAMERA", "FOLLOWING TRAINING");
                    ConfigureActionPoint(actionPoint, agent, agentNextPoint, 1.0f, false, false, false);
                }
            }
        }
        #endregion

        #region INTERACTION_MODE

        /// <summary>
        /// Hands control to the player: zoom and yaw input on, full movement, and both blends at 1
        /// so the camera frames the goal reference with the agent as secondary target.
        /// </summary>
        public void InteractionMode(Transform agent)
        {
            Debugger.Log("CAMERA", "Interaction Mode, started by " + agent.name);
            // Clearing the last agent makes the next ConfigureActionPoint outside training run
            // fully, since the repeat check also compares agents.
            m_lastAgentActionPoint = null;
            CurrentMode = CameraMode.INTERACTION;
            UseCurves = true;
            AllowYawInput = AllowZoomInput = true;
            if (CameraTarget.TargetB == null)
            {
                CameraTarget.TargetB = new List<Transform> { };
            }
            CameraTarget.TargetB.Clear();
            CameraTarget.TargetB.Add(agent);
            Camera_MoveMask = Target_MoveMask = Vector3.one;
            SnapToTargetYawFactor = 0;
            RecoverDefaultZoom = false;
            m_zoomMultiplier = 1;
            CameraPos_BlendFactor = 1;
            TargetPos_BlendFactor = 1;
        }
        #endregion


        #region  CELEBRATION_MODE


        /// <summary>
        /// Starts the celebration after a 2 s real-time delay, always using the hard-cut path.
        /// </summary>
        public void CelebrationMode(Transform agent, bool hardCut = true)
        {

            m_celebrationCoroutine = StartCoroutine(CelebrationRoutine(agent, true));
            Debugger.Log("CAMERA", "Celebration Mode... waiting for Goal Mode  ");
        }

        public void StopCelebrationMode()
        {
            if (m_celebrationCoroutine != null)
            {
                StopCoroutine(m_celebrationCoroutine);
                m_celebrationCoroutine = null;
            }
        }

        /// <summary>
        /// Stops the half-path slow-motion call, waits, restores time, then cuts to a close view of
        /// the agent facing back toward the saved yaw.
        /// </summary>
        IEnumerator CelebrationRoutine(Transform agent, bool hardCut = true)
        {
            if (slomo != null)
            {
                StopCoroutine(slomo);
            }

            yield return new WaitForSecondsRealtime(2);

            // The own handle is cleared before StopAnimCoroutines so that call does not stop this
            // running coroutine.
            m_celebrationCoroutine = null;
            StopAnimCoroutines();

            TimeScaleHelper.Instance.TimeOn();

            // If the agent was destroyed during the wait, the camera keeps its current mode.
            if (!agent)
            {
                yield break;
            }
            CurrentMode = CameraMode.CELEBRATION;

            if (!hardCut)
            {
                CameraTarget.Target = agent;
                Camera_MoveMask = new Vector3(0.0333f, 0.0333f, 0.0333f);
                SnapToTargetYawFactor = 0;
                CameraPos_BlendFactor = TargetPos_BlendFactor = 0;
                CameraTarget.TargetB.Clear();
            }
            else
            {
                // Pitch 2 gives an almost level view at the agent's height.
                m_cameraSavedState.Pitch = BasePitch = 2;
                Vector3 targetPos = agent.transform.position + m_cameraSavedState.Target_GlobalOffset;
                targetPos.y = 1;

                // Adding 180 degrees to the saved yaw turns the view around to face the way play
                // was heading, e.g. saved 30 becomes 210.
                Quaternion targetRot = Quaternion.Euler(m_cameraSavedState.Pitch, m_cameraSavedState.Yaw + 180.0f, 0);
                Vector3 distance = BaseDistance * m_cameraSavedState.CurrentZoom * Vector3.back;

                // The camera sits BaseDistance times the saved zoom behind the target along that
                // rotation. For example, 4.4 * 1 puts it 4.4 away.
                Vector3 cameraPos = targetPos + (targetRot * distance);
                UseCurves = false;
                CurrentYaw = m_cameraSavedState.Yaw + 180;
                m_zoomMultiplier = 1;

                Height = 1.5f;
                CameraTarget.Target = agent;
                CameraTarget.TargetB.Clear();
                // The tiny camera mask makes the camera creep only 3.33% of each step's gap after
                // the cut, so the framing holds nearly still.
                Camera_MoveMask = new Vector3(0.0333f, 0.0333f, 0.0333f);
                Target_MoveMask = new Vector3(0.5f, 0.5f, 0.5f);
                SnapToTargetYawFactor = 0;
                CameraPos_BlendFactor = TargetPos_BlendFactor = 0;
                SetInmediate(cameraPos, targetPos, targetRot);
            }
        }
        #endregion

        #region FX
        /// <summary>
        /// Plays the rewind effect for duration seconds. It is also ended early when the ball
        /// becomes ready to launch.
        /// </summary>
        public void RewindFX(float duration)
        {

            StartCoroutine(AnimRewindFX(duration));

            SCEvents.Subscribe(SCEvents.SCEventTypes.BallReadyToLaunch, stopRewindFX, false);
        }
        /// <summary>
        /// Hides the effect and drops the subscription. Both the event and the end of AnimRewindFX
        /// call it, and the quad is looked up again if the field is still null.
        /// </summary>
        private void stopRewindFX()
        {
            if (FXQuad == null)
            {
                FXQuad = transform.Find("Quad").gameObject;
            }
            FXQuad.SetActive(false);
            SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallReadyToLaunch, stopRewindFX);
        }
        GameObject FXQuad;
        /// <summary>
        /// Plays the material tween on the quad for the given duration and updates the global
        /// shader time each frame in unscaled seconds, so the effect animates while time is slowed.
        /// </summary>
        IEnumerator AnimRewindFX(float duration)
        {
            if (FXQuad == null)
            {
                FXQuad = transform.Find("Quad").gameObject;
            }
            FXQuad.SetActive(true);
            RTweenMaterialParam tween = FXQuad.GetComponent<RTweenMaterialParam>();
            tween.Duration = duration;
            tween.Play(false);
            float startTime = Time.unscaledTime;
            while (Time.unscaledTime - startTime < duration)
            {
                Shader.SetGlobalFloat("_RealTime", Time.unscaledTime);
                yield return 1;
            }
            stopRewindFX();
        }

        #endregion

        #region YAW
        /// <summary>
        /// Reacts to a new chosen agent in follow modes while the ball is in play. Repeating the
        /// same agent blends the target back to 0; a new one replaces the same-type entry in
        /// TargetB and may be blended in at 0.33.
        /// </summary>
        public void OnChoosenOne(Agent choosen)
        {
            if (CurrentMode == CameraMode.FOLLOW_BALL || CurrentMode == CameraMode.FOLLOW_CHARACTER)
            {
                if (!BallController.Instance.IsDone && choosen)
                {
                    if (m_lastChoosenOne != choosen)
                    {
                        if (CameraTarget.TargetB == null)
                        {
                            CameraTarget.TargetB = new List<Transform>();
                        }
                        m_lastChoosenOne = choosen;
                        bool isInList = false;

                        Agent repeated = null;
                        // Finds the entry with the same agent type (the last one, if several) and
                        // whether the chosen agent is already listed.
                        if (CameraTarget.TargetB.Count > 0)
                            foreach (Transform t in CameraTarget.TargetB)
                            {
                                if (t == null)
                                {
                                    continue;
                                }
                                Agent agent = t.GetComponent<Agent>();
                                if (agent)
                                {
                                    if (choosen.AgentType == agent.AgentType)
                                    {
                                        repeated = agent;

                                    }
                                    if (agent == choosen)
                                    {
                                        isInList = true;
                                    }
                                }
                                
                            }

                        // Removing the same-type agent keeps newly added agents at one per type.
                        if (repeated)
                        {
                            CameraTarget.TargetB.Remove(repeated.transform);
                        }

                        Debugger.Log("CAMERA", "New Choosen one, alreadyInList: " + isInList.ToString());
                        // Only agents already on screen inside a 10% margin are added, and only
                        // when more than 5 m from the main target.
                        if (!isInList && CameraTarget.Target != null && IsInMargin(choosen.transform, new Vector2(0.1f, 0.1f)))
                        {
                            if (Vector3.Distance(CameraTarget.Target.position, choosen.transform.position) > 5.0f || CameraTarget.Target == null)
                            {
                                CameraTarget.TargetB.Add(choosen.transform);

                                StopHandle(ref m_blendCoroutine);
                                Debugger.Log("CAMERA", "OnChoosenOne Lerp_TargetPos in " + Mathf.Max(BallController.Instance.TimeToPathEnd, 1.0f));
                                // Blend time is the ball's remaining path time but at least 1 s.
                                // For example, 0.4 s remaining gives 1 s.
                                m_blendCoroutine = StartCoroutine(Lerp_TargetPosBlend(TargetPos_BlendFactor, 0.33f, Mathf.Max(BallController.Instance.TimeToPathEnd, 1.0f)));
                            }
                        }
                    }
                    else
                    {
                        StopHandle(ref m_blendCoroutine);
                        Debugger.Log("CAMERA", "OnChoosenOne Lerp_TargetPos in " + Mathf.Max(BallController.Instance.TimeToPathEnd, 1.0f));
                        m_blendCoroutine = StartCoroutine(Lerp_TargetPosBlend(TargetPos_BlendFactor, 0, Mathf.Max(BallController.Instance.TimeToPathEnd, 1.0f)));
                    }
                }
            }
        }

        #region ToCP

        private Vector3 lookFrom = Vector3.zero;

        /// <summary>
        /// Returns true when some attack agent other than the ball holder lies inside the shot cone
        /// and distance band from the ball. Otherwise it records the in-band agent with the
        /// smallest angle for CorrectYaw.
        /// </summary>
        public bool IsThereAnyAttackAgent(Vector3 pos, Vector3 forward, ActionPoint ap)
        {
            float smallerYaw = Mathf.Infinity;

            for (int i = 0; i < SequenceMNG.Instance.AttackAgents.Count; i++)
            {
                if (SequenceMNG.Instance.AttackAgents[i] != AIManager.Instance.AgentWithBall.gameObject)
                {
                    Vector3 dir = SequenceMNG.Instance.AttackAgents[i].transform.position - BallController.Instance.Ball.transform.position;
                    // Signed value from RMath.AngleSigned between forward and the ball-to-agent
                    // direction around the up axis, compared against the half-cone below.
                    float dotRes = RMath.AngleSigned(forward, dir.normalized, Vector3.up);
                    // The half-cone is 0.525 times the action point's angle, or of the default
                    // angle. For example, an angle of 60 allows about 31.5 either side.
                    float yaw = ap.ApplyAngle ? ap.Angle *(525 / 1000.0f) : SCPublicParams.Instance.SHOOTZONE_DEFUALT_ANGLE * (525 / 1000.0f);
                    float finalDist = ap.ApplyMaxDistance ? ap.MaxDistance : SCPublicParams.Instance.SHOOTZONE_MAX_DEFAULT_DIST;
                    // Ranges are compared squared. The maximum gets 20% extra squared (about 9.5%
                    // farther) and the minimum 10% less squared. For example, max 20 and min 5
                    // give a band of about 4.74 to 21.9.
                    finalDist = (finalDist * finalDist) * (120 / 100.0f);
                    float finalMinDist = ap.ApplyMinDistance ? ap.MinDistance : SCPublicParams.Instance.SHOOTZONE_MIN_DEFAULT_DIST;
                    finalMinDist = (finalMinDist * finalMinDist) * (90 / 100.0f);
                    m_correctedAgentSqrDist = Vector3.SqrMagnitude(BallController.Instance.Ball.transform.position - SequenceMNG.Instance.AttackAgents[i].transform.position);
                    bool sqrDist = m_correctedAgentSqrDist <= finalDist && m_correctedAgentSqrDist >= finalMinDist;

                    if (dotRes <= yaw && dotRes >= -yaw)
                    {
                        if (sqrDist)
                        {
                            return true;
                        }
                    }

                    // An agent in range but outside the cone still competes to be the
                    // nearest-angle candidate.
                    if (sqrDist && Mathf.Abs(dotRes) < smallerYaw)
                    {
                        smallerYaw = Mathf.Abs(dotRes);
                        m_correctedYaw = dotRes;
                        m_correctedYawAgent = SequenceMNG.Instance.AttackAgents[i].transform;

                    }
                }
            }

            if (m_correctedYawAgent != null)
            {
                Debug.DrawLine(BallController.Instance.Ball.transform.position, m_correctedYawAgent.transform.position, Color.black, 100);
            }
            return false;
        }

        /// <summary>
        /// Turns the camera part of the way toward the recorded agent over 1 s. The turn uses a
        /// fraction between 0.4 and 0.65 from RMath.Remap of the distance against the shoot zone's
        /// range.
        /// </summary>
        public void CorrectYaw()
        {
            // StopAllCoroutines stops every coroutine on this component, including fades and any
            // running tweens, before the new yaw tween starts.
            StopAllCoroutines();
            float test = RMath.Remap(Mathf.Sqrt(m_correctedAgentSqrDist), _min: BallController.Instance.ShootZone.MinDist, _max: BallController.Instance.ShootZone.MaxDist, 0.4f, 0.65f);
            // Example: current yaw 10, corrected angle 40 and fraction 0.5 give 30.
            float finalYaw = CurrentYaw + (m_correctedYaw * test);
            // Writing the saved state makes a replay restore keep the corrected heading.
            m_cameraSavedState.Yaw = finalYaw;
            m_cameraSavedState.BaseYaw = finalYaw;

            SetYaw(finalYaw, 1, 0);

        }
        #endregion

        #region ActionPoint CAMERA CONFIG

        /// <summary>
        /// Points yaw from the agent's next position, or its current one, toward the action point's
        /// look-at position, and sets zoom for shot points. User input is blocked until the tween
        /// ends plus 0.33 s. Repeats and defenders are skipped.
        /// </summary>
        public void ConfigureActionPoint(ActionPoint actionPoint, Agent agent, Vector3? agentNextPoint, float timeTo = 0, bool intercept = false, bool allowInput = true, bool first = false)
        {
            m_applyingActionPoint = true;
            AllowYawInput = AllowZoomInput = RecoverDefaultZoom = false;
            bool already = false;

            // In training any agent counts as a repeat for the same action point; in matches the
            // agent must match too. Either way the repeat is ignored if the agent is more than
            // about 3.16 m (squared 10) from the last look-from point.
            if (SoccerCore.IsTraining)
            {
                if (actionPoint == m_lastActionPoint)
                {
                    already = true;
                    if (Vector3.SqrMagnitude(lookFrom - agent.transform.position) > 10)
                    {
                        already = false;
                    }
                }
            }
            else
            {
                if (actionPoint == m_lastActionPoint && agent == m_lastAgentActionPoint)
                {
                    already = true;
                    if (Vector3.SqrMagnitude(lookFrom - agent.transform.position) > 10)
                    {
                        already = false;
                    }
                }
            }
            if (!already && agent.AgentType != SCTypes.AgentType.Defensa)
            {
                Debugger.Log("CAMERA", "ConfigureActionPoint..." + actionPoint.GetInstanceID() + " time to reach:" + timeTo);
                StopAnimCoroutines();
                m_lastAgentActionPoint = agent;
                m_lastActionPoint = actionPoint;
                float newYaw = 0;

                Vector3 finalLookAtPos = actionPoint.CameraLookAtPosition;

                if (agentNextPoint != null)
                {
                    lookFrom = agentNextPoint.Value;
                }
                else
                {
                    lookFrom = agent.transform.position;
                }

                newYaw = CalculateYawTo(lookFrom, finalLookAtPos);
                Debug.DrawLine(lookFrom, finalLookAtPos, Color.magenta, 20);


                // A zero time means use the ball's remaining path time plus 0.25 s.
                if (timeTo == 0)
                {
                    timeTo = BallController.Instance.TimeToPathEnd + 0.25f;
                }

                float delay = 0;

                // For interceptions the turn starts after 20% of the time. For example, 2 s waits
                // 0.4 s.
                if (intercept)
                {
                    delay = timeTo * 0.2f;
                }

                float yawTime = 0.66f;


                // The yaw turn takes at least 0.66 s, even when the agent arrives sooner.
                SetYaw(newYaw, Mathf.Max(timeTo, yawTime), delay);

                // Input is restored after time plus delay, then another 0.33 s.
                StartCoroutine(FinishedActionPointConfig(timeTo + delay, allowInput));

                if (actionPoint.AllowShoot && !first)
                {
                    MinZoom = SCPublicParams.Instance.CAMERA_ZOOM_SHOOT_MIN;
                    // Zoom runs linearly from the near value at the goal to the far value at 28 m;
                    // Mathf.Lerp clamps beyond that. For example, 14 m gives the midpoint.
                    float desiredZoomValue = Mathf.Lerp(SCPublicParams.Instance.CAMERA_ZOOM_SHOOT_NEAR, SCPublicParams.Instance.CAMERA_ZOOM_SHOOT_FAR, Vector3.Distance(agent.transform.position, GoalTargetRef.position) / 28);
                    SetZoom(desiredZoomValue, timeTo, delay);
                }
                else if (actionPoint.AllowShoot && first != false)
                {
                    MinZoom = SCPublicParams.Instance.CAMERA_ZOOM_SHOOT_MIN;
                    float desiredZoomValue = Mathf.Lerp(SCPublicParams.Instance.CAMERA_ZOOM_SHOOT_NEAR, SCPublicParams.Instance.CAMERA_ZOOM_SHOOT_FAR, Vector3.Distance(agent.transform.position, GoalTargetRef.position) / 28);
                    // On a first setup the shot zoom is applied at once instead of tweened.
                    SetZoom(desiredZoomValue, 0, 0f);
                }
                else
                {
                    MinZoom = SCPublicParams.Instance.CAMERA_ZOOM_DEFAULT_MIN;
                }
            }
        }
        IEnumerator FinishedActionPointConfig(float t, bool allowUserInput = true)
        {
            yield return new WaitForSecondsRealtime(t);
            yield return new WaitForSecondsRealtime(0.33f);
            AllowYawInput = AllowZoomInput = allowUserInput;
            yield return 1;
        }

        /// <summary>
        /// When the control point has a MinigameController, aiming waits 66% of timeTo and then
        /// runs over the remaining 33%. Otherwise it aims at once from the agent's target position.
        /// </summary>
        public void ConfigureActionPoint(ControlPoint controlPoint, Agent agent, ActionPoint destinationActionPoint, float timeTo)
        {

            if (controlPoint.GetComponent<MinigameController>() != null)
            {
                StartCoroutine(delayedConfigureCP(controlPoint, agent, destinationActionPoint, timeTo));
            }
            else
            {
                ConfigureActionPoint(destinationActionPoint, agent, agent.TargetPosition, timeTo, false, false, false);
            }
        }

        IEnumerator delayedConfigureCP(ControlPoint controlPoint, Agent agent, ActionPoint destinationActionPoint, float timeTo)
        {
            // Example: timeTo 3 waits 1.98 s and then tweens over 0.99 s.
            yield return new WaitForSecondsRealtime(timeTo * 0.66f);
            ConfigureActionPoint(destinationActionPoint, agent, agent.TargetPosition, timeTo * 0.33f, false, false, false);
        }
        #endregion


        #endregion

        #region SETTERS

        /*HARD CUT CAMERA POS AND ROT WITHOUT TRANSITION*/
        public void SetInmediate(Vector3 cameraPos, Vector3 targetPos, Quaternion targetRot)
        {
            // Moves target and camera together with no smoothing. The target's rotation is set
            // directly and the camera looks at the target position.
            CameraTarget.transform.position = targetPos;
            CameraTarget.transform.rotation = targetRot;
            transform.position = cameraPos;
            transform.LookAt(targetPos);
        }
        #endregion

        #region HELPERS
        /// <summary>
        /// Stops the celebration, zoom, yaw and blend coroutines and clears their handles, so new
        /// tweens do not fight old ones over the same fields.
        /// </summary>
        void StopAnimCoroutines()
        {
            StopHandle(ref m_celebrationCoroutine);
            StopHandle(ref m_zoomCoroutine);
            StopHandle(ref m_yawCoroutine);
            StopHandle(ref m_blendCoroutine);
        }
        /// <summary>
        /// A null handle is ignored. Passing by ref lets the stored handle field be cleared.
        /// </summary>
        private void StopHandle(ref Coroutine c)
        {
            if (c != null)
            {
                StopCoroutine(c);
                c = null;
            }
        }
        /// <summary>
        /// True only when the viewport position lies strictly inside the margin on both axes. A
        /// margin of 0.1 means between 0.1 and 0.9.
        /// </summary>
        public bool IsInMargin(Transform target, Vector2 margin)
        {
            Vector3 viewPos = Camera.WorldToViewportPoint(target.position);
            if (viewPos.x < 1 - margin.x && viewPos.y < 1 - margin.y && viewPos.x > margin.x && viewPos.y > margin.y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the smaller of the x and y distances from the viewport position to the margin,
        /// and 0 on an axis below the lower margin. For example, (0.8, 0.5) with margin 0.1 gives x
        /// 0.1 and y 0.4, so 0.1.
        /// </summary>
        public float DistanceToMargin(Transform target, Vector2 margin)
        {
            Vector3 viewPos = Camera.WorldToViewportPoint(target.position);
            float distX = 0;
            float distY = 0;

            if (viewPos.x > 0.5f && viewPos.x <= 1 - margin.x)
            {
                distX = 1 - margin.x - viewPos.x;
            }
            else if (viewPos.x >= margin.x)
            {
                distX = viewPos.x - margin.x;
            }

            if (viewPos.y > 0.5f && viewPos.y <= 1 - margin.y)
            {
                distY = 1 - margin.y - viewPos.y;
            }
            else if (viewPos.y >= margin.y)
            {
                distY = viewPos.y - margin.y;
            }

            if (distX <= distY)
            {
                return distX;
            }
            else
            {
                return distY;
            }
        }

        /// <summary>
        /// Uses scaled frame time, so recovery slows with time scale. Pitch, height and zoom ease
        /// toward defaults, and zoom is clamped to MinZoom..MaxZoom.
        /// </summary>
        public void UpdateToDefultZoom()
        {
            BasePitch = Mathf.Lerp(BasePitch, SCPublicParams.Instance.CAMERA_BASE_PITCH, Time.deltaTime * Speed);
            Height = Mathf.Lerp(Height, SCPublicParams.Instance.CAMERA_BASE_HEIGHT, Time.deltaTime * Speed);
            CurrentZoom = Mathf.Lerp(CurrentZoom, 1, Time.deltaTime * Speed);

            CurrentZoom = Mathf.Clamp(CurrentZoom, MinZoom, MaxZoom);
            bool isHidden = false;

            // With a zero margin this tests whether the chosen agent is anywhere off the viewport.
            // If it is, the camera pulls back toward 1.33 times distance.
            if (m_lastChoosenOne && !IsInMargin(m_lastChoosenOne.transform, Vector2.zero))
            {
                isHidden = true;
                m_zoomMultiplier = Mathf.Lerp(m_zoomMultiplier, 1.33f, Time.deltaTime * (Speed * 0.75f));
            }

            if (!isHidden && m_zoomMultiplier != 1)
            {
                m_zoomMultiplier = Mathf.Lerp(m_zoomMultiplier, 1, Time.deltaTime * (Speed * 0.75f));
            }
        }
        #endregion

        #region SETTERS

        /// <summary>
        /// The zoom goal is clamped to MinZoom..MaxZoom. A positive time tweens to it; otherwise it
        /// is applied at once.
        /// </summary>
        public void SetZoom(float zoom, float time, float delay = 0)
        {
            AllowZoomInput = false;
            Debugger.Log("CAMERA", "SetZoom to: " + m_targetZoom + "in " + time + " seconds.");
            m_targetZoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);
            if (time > 0)
            {
                m_zoomCoroutine = StartCoroutine(setZoomOverTime(time, delay));
            }
            else
            {
                CurrentZoom = m_targetZoom;
            }
        }

        /// <summary>
        /// Approaches the goal zoom exponentially until within 0.075, then snaps and re-enables
        /// zoom input.
        /// </summary>
        IEnumerator setZoomWithSpeed(float speed)
        {
            float diff = 1.0f;
            Debugger.Log("CAMERA", "SetZoomOverTime " + CurrentZoom + " -> " + m_targetZoom);
            while (Mathf.Abs(diff) > 0.075f)
            {
                CurrentZoom = Mathf.Lerp(CurrentZoom, m_targetZoom, updateFreq * speed);

                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }

                diff = m_targetZoom - CurrentZoom;
            }


            CurrentZoom = m_targetZoom;
            Debugger.Log("CAMERA", "SetZoomOverTimeEnd");
            AllowZoomInput = true;
        }

        /// <summary>
        /// Eases from the starting zoom to the goal over time real seconds. The start time is read
        /// before the delay, so the delay uses up part of the duration. For example, delay 0.5 with
        /// time 2 resumes at about a quarter of the way.
        /// </summary>
        IEnumerator setZoomOverTime(float time, float delay = 0)
        {

            float zoom = CurrentZoom;

            float t = 0;
            float startTime = Time.unscaledTime;
            yield return new WaitForSecondsRealtime(delay);
            Debugger.Log("CAMERA", "SetZoomOverOverTime " + CurrentZoom + " -> " + m_targetZoom);
            while (t < 0.99f)
            {

                CurrentZoom = Mathf.Lerp(zoom, m_targetZoom, RMath.EasingInOut_Sin(t));

                t = (Time.unscaledTime - startTime) / time;

                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }
            }

            CurrentZoom = m_targetZoom;
            Debugger.Log("CAMERA", "SetZoomOverTimeEnd");
            // This is where the action-point flag clears, letting later mode switches stop
            // animation coroutines again.
            m_applyingActionPoint = false;
            AllowZoomInput = true;
        }

        /// <summary>
        /// Sets yaw at once without a tween, even when the camera is not initialized.
        /// </summary>
        public void SetYaw(float yaw)
        {
            BaseYaw = CurrentYaw = yaw;
            SnapToTargetYawFactor = 0;
        }

        /// <summary>
        /// Ignored while not initialized. BaseYaw jumps to the goal immediately, while CurrentYaw
        /// is tweened when a time is given.
        /// </summary>
        public void SetYaw(float yaw, float time, float delay = 0)
        {
            if (Initialized)
            {
                Debugger.Log("CAMERA", "SetYaw to: " + yaw + "in " + time + " seconds.");
                BaseYaw = m_targetYaw = yaw;
                SnapToTargetYawFactor = 0;
                if (time > 0)
                {
                    m_yawCoroutine = StartCoroutine(setYawOverTime(time, delay));
                }
                else
                {
                    CurrentYaw = yaw;
                }
            }
        }

        /// <summary>
        /// Each overload returns the world heading in degrees from 0 to 360 of the direction
        /// between the two points.
        /// </summary>
        public float CalculateYawTo(Transform t)
        {
            return Quaternion.LookRotation(t.position - CameraTarget.transform.position).eulerAngles.y;
        }

        public float CalculateYawTo(Transform from, Transform to)
        {
            return Quaternion.LookRotation(to.position - from.position).eulerAngles.y;
        }

        public float CalculateYawTo(Vector3 from, Vector3 to)
        {
            return Quaternion.LookRotation(to - from).eulerAngles.y;
        }

        /// <summary>
        /// Converts vertical FOV to horizontal as 2 * atan(tan(v / 2) * aspect). For example, 60
        /// degrees at 16:9 gives about 91.5.
        /// </summary>
        private float getHorizontalAngle()
        {
            float verticalFOV = m_camera.fieldOfView * Mathf.Deg2Rad;
            float temp = Mathf.Tan(verticalFOV * 0.5f);
            return Mathf.Atan(temp * m_camera.aspect) * 2.0f * Mathf.Rad2Deg;
        }

        /// <summary>
        /// With no third point, this is the plain heading. Otherwise it combines the heading to the
        /// target with the heading to the other point and offsets by half the horizontal FOV on the
        /// other point's side.
        /// </summary>
        public float CalculateYawTo(Vector3 from, Vector3 to, Vector3? other)
        {
            if (other == null)
            {
                return CalculateYawTo(from, to);
            }

            float camFOV = getHorizontalAngle();

            Quaternion first = Quaternion.LookRotation(to - from);

            var lookAt = Quaternion.LookRotation(other.Value - from);
            var secondYaw = lookAt.eulerAngles.y;


            // Side comes from the sign of the other point's position against the horizontal
            // perpendicular of from. Mathf.Sign of 0 is 1.
            Vector3 cross = Vector3.Cross(Vector3.up, from);
            float sideMultiplier = Mathf.Sign(Vector3.Dot(other.Value, cross));

            Quaternion final = first * Quaternion.Euler(0, secondYaw - ((camFOV * sideMultiplier) / 2), 0);

            return final.eulerAngles.y;
        }

        /// <summary>
        /// The delay is waited before the start yaw and time are read, so the full duration follows
        /// the delay. LerpAngle takes the shorter way, e.g. from 350 to 10 it passes through 0.
        /// </summary>
        IEnumerator setYawOverTime(float time, float delay = 0)
        {
            if (delay > 0)
            {
                yield return new WaitForSecondsRealtime(delay);
            }
            float yaw = CurrentYaw;
            float t = 0;
            float startTime = Time.unscaledTime;
            while (t < 1)
            {
                CurrentYaw = Mathf.LerpAngle(yaw, m_targetYaw, RMath.EasingInOut_Sin(t));
                t = (Time.unscaledTime - startTime) / time;
                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }
            }
            CurrentYaw = m_targetYaw;
            Debugger.Log("CAMERA", "SetYawOverTime to " + m_targetYaw + " finished after: " + (Time.unscaledTime - startTime) + "secs");
        }

        /// <summary>
        /// Approaches the target yaw exponentially until the two orientations are within 0.1
        /// degrees.
        /// </summary>
        IEnumerator setYawWithSpeed(float speed)
        {
            float angle = 1;
            while (Mathf.Abs(angle) > 0.1f)
            {
                CurrentYaw = Mathf.LerpAngle(CurrentYaw, m_targetYaw, speed * updateFreq);
                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }

                Quaternion from = Quaternion.Euler(BasePitch, CurrentYaw, 0);
                Quaternion to = Quaternion.Euler(BasePitch, m_targetYaw, 0);

                angle = Quaternion.Angle(from, to);
            }
            Debugger.Log("CAMERA", "SetYawWithSpeed finished");
        }

        /// <summary>
        /// Eases the target blend factor over time real seconds. Once the ball leaves the central
        /// area (25% margins), the blend freezes for the rest of the run, and the factor jumps to
        /// the final value at the end.
        /// </summary>
        IEnumerator Lerp_TargetPosBlend(float from, float to, float time = 1)
        {
            float t = 0;
            float startTime = Time.unscaledTime;
            zoomBeforeBlend = CurrentZoom;
            blendingTarget = true;
            bool dontBlend = false;
            while (t < 1)
            {
                if (!IsInMargin(BallController.Instance.Ball.transform, new Vector2(0.25f, 0.25f)))
                {
                    dontBlend = true;
                }else if(!dontBlend)
                {
                    TargetPos_BlendFactor = Mathf.Lerp(from, to, RMath.EasingInOut_Sin(t));
                }

                t = (Time.unscaledTime - startTime) / time;
                if (updateFreq < 1)
                {
                    yield return new WaitForSecondsRealtime(updateFreq);
                }
            }
            TargetPos_BlendFactor = to;
            blendingTarget = false;

            Debugger.Log("CAMERA", "Lerp_TargetPosBlend from: " + from + "  to: " + to + " finished after: " + (Time.unscaledTime - startTime) + "secs");
        }
        #endregion


        #region Cámara Goal Replay     
        /// <summary>
        /// FOV computed from the curve when state is saved and applied again on restore.
        /// </summary>
        float fov = 0;

        /// <summary>
        /// Makes the current zoom both the tween goal and the saved zoom, recomputes pitch, height
        /// and FOV from the curves at that zoom, and stores the current camera pose.
        /// </summary>
        public void UpdateSavedZoom()
        {
            m_cameraSavedState.CurrentZoom = m_targetZoom = CurrentZoom;
            if (CameraInputZoom.PitchByDistance != null)
            {
                BasePitch = CameraInputZoom.PitchByDistance.Evaluate(m_targetZoom);
            }

            if (CameraInputZoom.HeightByDistance != null)
            {
                Height = CameraInputZoom.HeightByDistance.Evaluate(m_targetZoom);
            }

            if (CameraInputZoom.FovByPitch != null)
            {
                CurrentFov = fov = BaseFov * CameraInputZoom.FovByPitch.Evaluate(BasePitch);
            }

     
            m_cameraSavedState.CameraPosition = transform.position;
            m_cameraSavedState.CameraRotation = transform.rotation;


            m_cameraSavedState.Pitch = BasePitch;
            m_cameraSavedState.Height = Height;
        }
        /// <summary>
        /// Secondary target list captured at save and reassigned on restore.
        /// </summary>
        List<Transform> Target_targetB;
        /// <summary>
        /// Replay save callback. It replaces the whole snapshot, takes the current zoom as goal,
        /// and recomputes pitch, height and FOV from the curves at that zoom before storing them.
        /// </summary>
        void OnSaveCameraState()
        {
            Debugger.Log("CAMERA", "OnSaveCameraState");

            m_cameraSavedState = new CameraState();

            m_cameraSavedState.CurrentZoom = m_targetZoom = CurrentZoom;
            if (CameraInputZoom.PitchByDistance != null)
            {
                BasePitch = CameraInputZoom.PitchByDistance.Evaluate(m_targetZoom);
            }

            if (CameraInputZoom.HeightByDistance != null)
            {
                Height = CameraInputZoom.HeightByDistance.Evaluate(m_targetZoom);
            }

            if (CameraInputZoom.FovByPitch != null)
            {
                fov = BaseFov * CameraInputZoom.FovByPitch.Evaluate(BasePitch);
            }

            Target_targetB = CameraTarget.TargetB;

            // Stores the goal of the last timed yaw rather than the current interpolated value, so
            // restore lands on the intended heading.
            m_cameraSavedState.Yaw = m_targetYaw;
            m_cameraSavedState.BaseYaw = BaseYaw;
            m_cameraSavedState.SnapToTargetYaw = SnapToTargetYawFactor;
            m_cameraSavedState.CameraMovementMask = Camera_MoveMask;
            m_cameraSavedState.Speed = Speed;
            m_cameraSavedState.Target_MovementSmoothTime = Target_MovementSmoothTime;
            m_cameraSavedState.Target_LookAtSpeed = Target_LookAtSpeed;
            m_cameraSavedState.Target_GlobalOffset = Target_GlobalOffset;
            m_cameraSavedState.Height = Height;
            Debugger.Log("CAMERA", "Saved Zoom:" + m_targetZoom);
        }

        /// <summary>
        /// Replay restore callback. It reapplies the snapshot with the target fully blended, the
        /// goal camera blend off, full target movement and the FOV computed at save.
        /// </summary>
        void OnRestoreCameraState()
        {
            Debugger.Log("CAMERA", "OnRestoreCameraState");

            TargetPos_BlendFactor = 1;
            CameraPos_BlendFactor = 0;
            m_zoomMultiplier = 1;

            CameraTarget.TargetB = Target_targetB;
            CurrentYaw = m_cameraSavedState.Yaw;
            BaseYaw = m_cameraSavedState.BaseYaw;
            BasePitch = m_cameraSavedState.Pitch;
            Height = m_cameraSavedState.Height;
            SnapToTargetYawFactor = m_cameraSavedState.SnapToTargetYaw;
            Camera_MoveMask = m_cameraSavedState.CameraMovementMask;
            Speed = m_cameraSavedState.Speed;
            Target_MovementSmoothTime = m_cameraSavedState.Target_MovementSmoothTime;
            Target_LookAtSpeed = m_cameraSavedState.Target_LookAtSpeed;
            Target_GlobalOffset = m_cameraSavedState.Target_GlobalOffset;
            CurrentZoom = m_cameraSavedState.CurrentZoom;

            Target_MoveMask = Vector3.one;

            m_camera.fieldOfView = CurrentFov = fov;

            m_lastAgentActionPoint = null;
        }
        #endregion
    }

}
