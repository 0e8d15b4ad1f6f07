/*
 * Runs a swipe-to-save goalkeeper minigame. Init puts the agent in minigame mode, applies
 * MinigameConfig and subscribes to match events. It then starts a camera move from CameraStart to
 * CameraEnd, after which swiping is allowed and the goal trigger's depth is narrowed. On
 * BallLaunched, one of two paths runs. The first-time tutorial waits, freezes time and asks for a
 * swipe. Otherwise a real-time slow-motion sequence runs. When a swipe ends, a ray through its
 * last point is compared with the shot on the goalkeeper's plane, and the keeper is sent to dive
 * there. SequenceEnd destroys the object and restores the trigger scale.
 */
using System.Collections;
using Telvano;
using TimeManagement = Telvano.TimeManagement;
using Telvano.Debugging;
using Telvano.SS.AI;
using UnityEngine;

public class MinigameGoalkeeper : MonoBehaviour
{
    public Camera MinigameCamera;

    public Transform CameraStart;
    public Transform CameraEnd;
    public SwipeTrail Trail;

    Telvano.SS.PorteroIA m_goalkeeper;
    Agent m_agent;
    ActionPoint m_actionPoint;

    /// <summary>
    /// Fixed in Init from PlayerPrefs and never changed during a run.
    /// </summary>
    bool m_tutorialMode;
    /// <summary>
    /// Becomes true once a finished swipe's ray hits the minigame layer. It stops the start and
    /// completed events from being sent again.
    /// </summary>
    bool m_swipeDone;

    /// <summary>
    /// Game-time seconds, because CameraSetup measures progress with scaled Time.time.
    /// </summary>
    private const float CAMERA_TRANSITION_TIME = 2.75f;
    /// <summary>
    /// Used three ways: as the distance limit on the keeper plane in CheckSwipe, as the goal
    /// trigger's z scale, and as the fraction of the keeper's time value waited in the tutorial.
    /// </summary>
    private const float SWIPE_SUCCESS_RANGE = 0.75f;
    /// <summary>
    /// A stored value of 0, or no stored value, means the tutorial has not been completed yet.
    /// </summary>
    private const string PPREF_GOALKEEPER_MINIGAME_TUTORIAL = "GOALKEEPER_MINIGAME_TUTORIAL";

    /// <summary>
    /// Trail stays disabled until the camera move ends, so early swipes are ignored.
    /// </summary>
    public void Init(Agent agent, ActionPoint actionPoint)
    {
        m_agent = agent;
        m_agent.IsInMinigameMode = true;
        m_actionPoint = actionPoint;
        m_goalkeeper = FindObjectOfType<Telvano.SS.PorteroIA>();
        m_tutorialMode = IsFirstTimeGoalkeeperMinigame();
        m_swipeDone = false;
        
        MinigameConfig.SetGoalkeeperMinigameConfig(actionPoint, m_agent, m_goalkeeper, MinigameCamera, m_tutorialMode);
        Trail.enabled = false;
        
        Trail.OnSwipeFinished += OnSwipeFinished;
        // Both handlers listen to the same event, and each checks m_tutorialMode, so only one of
        // them acts per launch.
        SCEvents.Subscribe(SCEvents.SCEventTypes.BallLaunched, StartMinigameTutorial);
        SCEvents.Subscribe(SCEvents.SCEventTypes.BallLaunched, BallLaunched);
        SCEvents.Subscribe(SCEvents.SCEventTypes.SequenceEnd, OnSequenceEnd);

        StartCoroutine(StartMinigame());
    }

    private void BallLaunched()
    {
        if (!m_tutorialMode)
        {
            StartCoroutine(BallLaunchedCoroutine());
        }
    }

    /// <summary>
    /// The agent-to-goalkeeper distance is passed through RMath.Remap with input range 10–50. One
    /// call gives a wait with output range 0–1, the other a slow-motion scale with output range
    /// 0.075–0.3. Realtime waits keep the sequence length fixed while timeScale is reduced.
    /// </summary>
    private IEnumerator BallLaunchedCoroutine()
    {
        if (!m_swipeDone)
        {
            SCEvents.Notify(SCEvents.SCEventTypes.GoalkeeperMinigameStart);
        }

        TimeManagement.TimeScaleHelper.Instance.Slomo(0.5f, 0.5f);
        float wait = RMath.Remap(Vector3.Distance(m_agent.transform.position, m_goalkeeper.transform.position), 10, 50, 0, 1);
        float targetTimeScale = RMath.Remap(Vector3.Distance(m_agent.transform.position, m_goalkeeper.transform.position), 10, 50, 0.075f, 0.3f);
        yield return new WaitForSecondsRealtime(wait);
        
        TimeManagement.TimeScaleHelper.Instance.Slomo(targetTimeScale, 0.2f);
        yield return new WaitForSecondsRealtime(0.5f);

        TimeManagement.TimeScaleHelper.Instance.Slomo(1, 0.5f);
    }

    public bool IsFirstTimeGoalkeeperMinigame()
    {
        return PlayerPrefs.GetInt(PPREF_GOALKEEPER_MINIGAME_TUTORIAL, 0) == 0;
    }

    public void SetGoalkeeperMinigameCompleted()
    {
        PlayerPrefs.SetInt(PPREF_GOALKEEPER_MINIGAME_TUTORIAL, 1);
    }

    /// <summary>
    /// The non-tutorial swipe path already sends GoalkeeperMinigameCompleted, so it is sent here
    /// only if no swipe registered a hit.
    /// </summary>
    void OnSequenceEnd()
    {
        if (!m_swipeDone)
        {
            SCEvents.Notify(SCEvents.SCEventTypes.GoalkeeperMinigameCompleted);
        }

        Destroy(gameObject);
        // Undoes the z scale set in StartMinigame.
        MatchGamePlay_LS.Instance.GoalTrigger.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// Destroy in OnSequenceEnd triggers this, so the handlers don't outlive the instance.
    /// </summary>
    void OnDisable()
    {
        Trail.OnSwipeFinished -= OnSwipeFinished;
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallLaunched, StartMinigameTutorial);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.SequenceEnd, OnSequenceEnd);
        SCEvents.Unsubscribe(SCEvents.SCEventTypes.BallLaunched, BallLaunched);
    }

    IEnumerator StartMinigame()
    {
        SCEvents.Notify(SCEvents.SCEventTypes.MinigamePreStart);
        yield return StartCoroutine(CameraSetup());

        Trail.enabled = true;
        // The narrowing happens only after the camera move has finished.
        MatchGamePlay_LS.Instance.GoalTrigger.transform.localScale = new Vector3(1, 1, SWIPE_SUCCESS_RANGE);
    }

    /// <summary>
    /// Progress comes from scaled Time.time, so the move pauses while time is stopped. For example,
    /// at 1.375 s the percentage is 0.5 and the camera is halfway. Lerp and Slerp clamp t to 1, so
    /// the last step lands exactly on CameraEnd.
    /// </summary>
    IEnumerator CameraSetup()
    {
        Camera.main.enabled = false;
        MinigameCamera.enabled = true;
        MinigameCamera.transform.position = CameraStart.position;
        MinigameCamera.transform.rotation = CameraStart.rotation;

        var fromPosition = CameraStart.position;
        var toPosition = CameraEnd.position;
        var fromRotation = CameraStart.rotation;
        var toRotation = CameraEnd.rotation;

        float startTime = Time.time;
        float lerpPercentage = 0;
        do
        {
            yield return new WaitForEndOfFrame();
            lerpPercentage = (Time.time - startTime) / CAMERA_TRANSITION_TIME;
            MinigameCamera.transform.position = Vector3.Lerp(fromPosition, toPosition, lerpPercentage);
            MinigameCamera.transform.rotation = Quaternion.Slerp(fromRotation, toRotation, lerpPercentage);

        } while (lerpPercentage < 1);
    }

    void StartMinigameTutorial()
    {
        if (m_tutorialMode)
        {
            StartCoroutine(MinigameTutorial());
        }
    }

    /// <summary>
    /// Waits, in scaled time, 0.75 of the value that m_goalkeeper returns for the autoplay shoot
    /// point. A value of 2 gives a 1.5 s wait. It then freezes time and enables the trail for the
    /// tutorial swipe.
    /// </summary>
    IEnumerator MinigameTutorial()
    {
        var timeToStartTutorial = m_goalkeeper.CalcularTiempoParada(m_actionPoint.AutoplayShootPoint.position);
        yield return new WaitForSeconds(timeToStartTutorial * SWIPE_SUCCESS_RANGE);

        Trail.enabled = true;
        SCEvents.Notify(SCEvents.SCEventTypes.GoalkeeperMinigameTutorialStart);
        TimeManagement.TimeScaleHelper.Instance.StopTimeInstantly();
    }

    /// <summary>
    /// Assumes Trail.SwipePoints holds at least one point, because the last one is read. Outside
    /// the tutorial, normal time scale is requested as soon as the swipe ends.
    /// </summary>
    void OnSwipeFinished()
    {
        if (!m_tutorialMode)
        {
            TimeManagement.TimeScaleHelper.Instance.Slomo(1, 0.5f);
        }


        Vector3 endPos = Trail.SwipePoints[Trail.SwipePoints.Count - 1];
        RaycastHit hit;
        // The mask has only the bit for the minigame layer set. With
        // QueryTriggerInteraction.Collide, trigger colliders on that layer also count as hits.
        int ballLayer = 1 << LayerMask.NameToLayer(TAGS.LAYER_GOALKEEPER_MINIGAME);

        SCEvents.Notify(SCEvents.SCEventTypes.GoalkeeperMinigameTouchFinished);
        if (Physics.Raycast(MinigameCamera.transform.position, (endPos - MinigameCamera.transform.position).normalized,
            out hit, 100f, ballLayer, QueryTriggerInteraction.Collide))
        {
            // In the tutorial only a swipe within range counts. After a miss, time stays frozen
            // and the trail stays enabled, so the player can swipe again.
            if (m_tutorialMode)
            {
                if (CheckSwipe(hit.point, m_actionPoint.AutoplayShootPoint.position))
                {
                    SCEvents.Notify(SCEvents.SCEventTypes.GoalkeeperMinigameTutorialCompleted);
                    // Saves completion, so the next Init reads it and skips the tutorial.
                    SetGoalkeeperMinigameCompleted();
                    TimeManagement.TimeScaleHelper.Instance.EnableTimeInstantly();
                    
                    Vector3 target = m_goalkeeper.PlaneCollider.ClosestPoint(m_actionPoint.AutoplayShootPoint.position);
                    m_goalkeeper.CalcularParadaMinijuego(target);
                    Trail.enabled = false;
                }
            }
            else
            {
                // A swipe within range enables the hand colliders and aims at the shot's
                // projection. Otherwise the keeper aims at the projection of the swipe hit. In
                // both cases the target's y is raised to at least 0.
                Vector3 target;
                if (CheckSwipe(hit.point, m_actionPoint.AutoplayShootPoint.position))
                {
                    m_goalkeeper.ConfigureHandsColliders(true);
                    target = m_goalkeeper.PlaneCollider.ClosestPoint(m_actionPoint.AutoplayShootPoint.position);
                }
                else
                {
                    target = m_goalkeeper.PlaneCollider.ClosestPoint(hit.point);
                }
                
                SCEvents.Notify(SCEvents.SCEventTypes.GoalkeeperMinigameCompleted);
                target.y = Mathf.Max(target.y, 0);
                m_goalkeeper.CalcularParadaMinijuego(target);
                Trail.enabled = false;
            }

            m_swipeDone = true;
        }
    }

    /// <summary>
    /// Projects both points onto the keeper's PlaneCollider and compares their distance with 0.75.
    /// For example, projected points 0.5 apart succeed and 0.8 apart fail.
    /// </summary>
    bool CheckSwipe(Vector3 swipePosition, Vector3 shootPosition)
    {
        var swipeTarget = m_goalkeeper.PlaneCollider.ClosestPoint(swipePosition);
        var shootTarget = m_goalkeeper.PlaneCollider.ClosestPoint(shootPosition);

        var swipeDistance = Vector3.Distance(swipeTarget, shootTarget);
        Debugger.Log("COREMINIGAME", $"Swipe distance {swipeDistance} (swipe success range {SWIPE_SUCCESS_RANGE})");

        return Vector3.Distance(swipeTarget, shootTarget) <= SWIPE_SUCCESS_RANGE;
    }
}
